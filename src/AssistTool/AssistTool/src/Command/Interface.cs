//あらかじめ結果を列挙しておいて、状態通知を行えるようにする。

namespace AssistTool.src.Command
{
    //判定結果をまとめる。
    //成功:0x10, サーバ側エラー:0x20, クライアント側エラー:0x30, 利用者ミス:0x40
    //エラー箇所の識別にERROR_MASKを使う。
    public enum ResultCategories
    {
        /// <summary>
        /// The category sits in the high nibble (OK = 0x10, SERVER_ERR = 0x20, INTERNAL_ERR = 0x30,
        /// REQUEST_ERR = 0x40), leaving the low nibble for detail codes.
        /// </summary>
        OK = 0x01 << 4,
        SERVER_ERR = 0x02 << 4,
        INTERNAL_ERR = 0x03 << 4,
        REQUEST_ERR = 0x04 << 4,
        ERROR_MASK = 0x03 << 4
    }

    //判定結果詳細。ResultCategoriesで識別可能な値にする。
    public enum PortCheckResult
    {
        /// <summary>
        /// Each detail code adds a small index to its category, e.g. ERR_TIMEOUT = 0x20 + 2 = 0x22,
        /// so (int)ERR_TIMEOUT &amp; 0xF0 gives 0x20, which is SERVER_ERR.
        /// </summary>
        SUCCESS = (int)ResultCategories.OK + 1,
        ERR_SERVER_NOT_FOUND = (int)ResultCategories.SERVER_ERR + 1,
        ERR_TIMEOUT = (int)ResultCategories.SERVER_ERR + 2,
        ERR_SERVER_ACCESS_LIMIT = (int)ResultCategories.SERVER_ERR + 3,
        ERR_AUTHENTICATION = (int)ResultCategories.SERVER_ERR + 4,
        ERR_DNS_RESOLUTION = (int)ResultCategories.SERVER_ERR + 5,
        ERR_CERTIFICATE = (int)ResultCategories.INTERNAL_ERR + 1,
        ERR_NOT_FOUND_OPENVPN = (int)ResultCategories.INTERNAL_ERR + 2,
        ERR_INVALID_HOST_NAME = (int)ResultCategories.REQUEST_ERR + 1
    }



    /// <summary>
    /// ConfigurationInfo.Type returns one of these values, based on its isTCP and isUDP flags.
    /// </summary>
    public enum CommandType
    {
        TCP,
        UDP,
        UNKNOWN
    }


    //
    //Interface
    //

    /// <summary>
    /// TCPやUDPなどのコマンドの実行を提供するインターフェイス
    /// </summary>
    public interface IPortCheckCommand
    {
        /// <summary>
        /// 初期化をするメソッド
        /// </summary>
        /// <param name="info">初期化に必要な決め打ち文字列</param>
        void Initialize(ConfigurationInfo info);

        /// <summary>
        /// チェックを実行するメソッド
        /// </summary>
        /// <returns>成功：SUCCESS / 失敗：それ以外</returns>
        PortCheckResult Execute();
    }
}
