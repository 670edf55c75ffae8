/*
 * Holds the settings shared by the port checks and derives request targets from them. The check
 * URL, auth URL and host name are computed fresh on every read: each reads the "URL" value from
 * the registry and falls back to a bundled default when it is missing. The isTCP and isUDP flags
 * choose the URL path, the protocol label, the default port count and the CommandType, with isTCP
 * taking precedence when both are set. The checkers read PortBeginNumber and PortCount to build
 * the per-port send data, and HttpSetting supplies the certificate strings for the request body.
 */
using System;

namespace AssistTool.src.Command
{
    //
    //コネクトチェック用アプリケーションでの各種情報を保存する。
    //
    public class ConfigurationInfo
    {
        //生成するポート数。
        //portCountは、あっちこっちで書き換えられているので、publicで取ることにする。
        public int PortCount = 0;

        //デバグ用に設定可能にする。
        //TCPのときはtrue,UDPのときはfalseにする。
        public bool isTCP { get; set; }

        //UDP接続を行わせる。
        public bool isUDP { get; set; }

        //送信データに入れるホスト名。
        public string HostName { get; set; }

        /// <summary>
        /// First port number of the range; the checkers pass it with PortCount to
        /// SendDataCreator.createSendData to build the port-to-data map.
        /// </summary>
        public int PortBeginNumber { get; set; }

        /// <summary>
        /// CheckServerURLからCheckServerに対する送信データ作成用。
        /// </summary>
        public HttpSettings HttpSetting { get; set; }

        /// <summary>
        /// データ送信先URL取得用
        /// レジストリから、ベースとなるURLを正式名称を取得する。
        /// ここで、チェック項目に応じてURLを作成する。
        /// </summary>
        public string CheckURL
        {
            get
            {
                // The registry is read on every access, so a changed registry value takes effect
                // on the next read without rebuilding this object.
                string baseUrl = GetRegistryValue("URL");

                if (baseUrl == "")
                {
                    //値が取得できなかったときの、デフォルト値を設定する。
                    baseUrl = Properties.Resources.UrlDefaultURL;
                }

                if (!baseUrl.EndsWith("/"))
                {
                    //末尾の文字が"/"ではなかったとき、そのまま連結すると不正な値になってしまうので、"/"を付加する。
                    baseUrl = baseUrl + "/";
                }


                // isTCP is tested first, so if both flags are true the TCP path wins; if neither
                // is set the literal "unknown" is returned instead of a URL.
                if (isTCP)
                {
                    return baseUrl + Properties.Resources.UrlPostAPIOpenvpn;
                }
                else if (isUDP)
                {
                    return baseUrl + Properties.Resources.UrlPostAPIStreaming;
                }
                return "unknown";
            }
        }

        /// <summary>
        /// Same base-URL rules as CheckURL (registry value, default fallback, trailing slash), but
        /// the path appended is the same whatever protocol flag is set.
        /// </summary>
        public string AuthURL
        {
            get
            {
                string baseUrl = GetRegistryValue("URL");

                if (baseUrl == "")
                {
                    //値が取得できなかったときの、デフォルト値を設定する。
                    baseUrl = Properties.Resources.UrlDefaultURL;
                }

                if (!baseUrl.EndsWith("/"))
                {
                    //末尾の文字が"/"ではなかったとき、そのまま連結すると不正な値になってしまうので、"/"を付加する。
                    baseUrl = baseUrl + "/";
                }

                return baseUrl + Properties.Resources.UrlGetAPIAuth;
            }
        }


        /// <summary>
        /// 認証サーバホストの取得用
        /// URLなどから取得したホストを返す
        /// </summary>
        public string FQDN
        {
            get
            {
                string hostName = "";
                string baseUrl = GetRegistryValue("URL");

                if (baseUrl == "")
                {
                    //値が取得できなかったときの、デフォルト値を設定する。
                    baseUrl = Properties.Resources.UrlDefaultURL;
                }


                //まず http:// or https:// の部分を抽出する。
                string protocolSplit = "://";
                // A base URL without "://" leaves hostName as the empty string, so callers must
                // handle an empty result.
                if (baseUrl.IndexOf(protocolSplit) >= 0)
                {
                    int index = baseUrl.IndexOf(protocolSplit) + protocolSplit.Length;

                    hostName = baseUrl.Substring(index, baseUrl.Length - index);
                    //コロンがあったら、そこまでを取り出す
                    string colon = ":";
                    if (hostName.IndexOf(colon) >= 0)
                    {
                        hostName = hostName.Substring(0, hostName.IndexOf(colon));
                    }
                    //スラッシュがあったら、そこまでを取り出す
                    string slash = "/";
                    if (hostName.IndexOf(slash) >= 0)
                    {
                        hostName = hostName.Substring(0, hostName.IndexOf(slash));
                    }
                }
                return hostName;
            }
        }


        public string CheckProtocol
        {
            get
            {
                if (isTCP)
                {
                    return "TCP";
                }
                else if (isUDP)
                {
                    return "UDP";
                }
                return "unknown";
            }
        }


        /// <summary>
        /// Default port count per protocol (2 for TCP, 20 for UDP, 0 otherwise); it is separate
        /// from the PortCount field, which starts at 0 and is not set here.
        /// </summary>
        public int PortCountDefault
        {
            get
            {
                if (isTCP)
                {
                    return 2;
                }
                else if (isUDP)
                {
                    return 20;
                }
                return 0;
            }
        }


        /// <summary>
        /// Maps the flags to CommandType with the same precedence as CheckURL: TCP before UDP,
        /// UNKNOWN when neither is set.
        /// </summary>
        public CommandType Type
        {
            get
            {
                if (isTCP)
                {
                    return CommandType.TCP;
                }
                else if (isUDP)
                {
                    return CommandType.UDP;
                }
                return CommandType.UNKNOWN;
            }
        }



        //メソッド

        /// <summary>
        /// レジストリから情報を取得する。
        /// </summary>
        /// <param name="key">取得するレジストリのキー</param>
        /// <returns>string: レジストリから取得した値
        /// 取得できなかったときは空文字が返る。
        /// </returns>
        private string GetRegistryValue(string key)
        {
            string regValue = "";
            Microsoft.Win32.RegistryKey regkey;
            // Opens the tool's key under HKEY_LOCAL_MACHINE read-only; a missing key or a missing
            // value both produce the empty string, which the URL properties treat as "use the
            // default".
            regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Sony Corporation\AssistTool", false);
            if (regkey != null)
            {
                //値がなければnullが返り、例外は返らない。
                string data = (string)regkey.GetValue(key);

                if (data != null)
                {
                    regValue = data;
                }
            }
            return regValue;
        }

    }
}
