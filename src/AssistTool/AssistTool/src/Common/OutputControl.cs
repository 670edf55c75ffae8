/*
 * Prints to the console: OutputMessage writes text as given, and OutputErrorMessage maps a
 * PortCheckResult to its message text in Resources. Nothing is printed for SUCCESS or for any
 * result without a case.
 */
using System;
using System.Collections.Generic;
using AssistTool.src.Command;
using AssistTool.Properties;

namespace AssistTool.src.Common
{
    /// <summary>
    /// 出力制御クラス
    /// </summary>
    class OutputControl
    {
        /// <summary>
        /// 共通出力
        /// </summary>
        /// <param name="message"> 出力情報 </param>
        public static void OutputMessage(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// エラー出力
        /// </summary>
        /// <param name="outputResult"> 出力結果 </param>
        public static void OutputErrorMessage(PortCheckResult outputResult, Dictionary<string,string> param = null)
        {
            // Each case prints exactly one line; PortCheckExecuter calls this without param for
            // setup failures and with the host name for Execute failures.
            switch (outputResult)
            {
                case PortCheckResult.ERR_AUTHENTICATION:        // 認証エラー
                    Console.WriteLine(Resources.ErrMsgAuthentication);
                    break;
                case PortCheckResult.ERR_CERTIFICATE:           // 証明書エラー
                    Console.WriteLine(Resources.ErrMsgCreateCertificate);
                    break;
                case PortCheckResult.ERR_SERVER_ACCESS_LIMIT:             // サーバー連続アクセス過多
                    Console.WriteLine(Resources.ErrMsgServerAccessLimit);
                    break;
                case PortCheckResult.ERR_SERVER_NOT_FOUND:      // サーバーにリクエスト送信失敗
                    Console.WriteLine(Resources.ErrMsgConnectServer);
                    break;
                case PortCheckResult.ERR_TIMEOUT:               // タイムアウト
                    Console.WriteLine(Resources.ErrMsgServerTimeout);
                    break;
                case PortCheckResult.ERR_DNS_RESOLUTION:        // DNS解決エラー
                    Console.WriteLine(Resources.ErrMsgServerDNSResolution);
                    break;
                case PortCheckResult.ERR_NOT_FOUND_OPENVPN:     // OpenVPNがインストールされていない
                    Console.WriteLine(Resources.ErrMsgNotFoundOpenVPNFile);
                    break;
                case PortCheckResult.ERR_INVALID_HOST_NAME:     // IT回線設置完了前
                    // The host name is formatted into the message only when param is given. Param
                    // must then contain the key "hostName" or the indexer throws
                    // KeyNotFoundException; without param the resource text is printed
                    // unformatted.
                    if (param != null)
                    {
                        string hostName = param["hostName"];
                        Console.WriteLine(string.Format(Resources.ErrMsgInvalidHostName, hostName));
                    }
                    else
                    {
                        Console.WriteLine(Resources.ErrMsgInvalidHostName);
                    }
                    break;
                case PortCheckResult.SUCCESS:
                default:
                    break;
            }
        }
    }
}
