/*
 * Translates an HTTP status into a PortCheckResult for both the auth GET and the check POST; only
 * 200 counts as success.
 */
using System.Net;
using AssistTool.src.Command;

namespace AssistTool.src.Common
{
    class ValueConverter
    {
        /// <summary>
        ///  HTTP応答コード変換
        /// </summary>
        /// <param name="code"> HTTP応答コード </param>
        /// <returns> ポートチェック処理結果 </returns>
        public static PortCheckResult HttpStatusCodeToPortCheckResult(HttpStatusCode code)
        {
            PortCheckResult result = PortCheckResult.SUCCESS;
            switch (code)
            {
                case HttpStatusCode.Forbidden:
                    result = PortCheckResult.ERR_AUTHENTICATION;
                    break;
                case HttpStatusCode.NotFound:
                    result = PortCheckResult.ERR_SERVER_NOT_FOUND;
                    break;
                case HttpStatusCode.OK:
                    break;
                default:
                    // VM単位で連続したアクセスを行った際の制限
                    if ((int)code == 429)
                    {
                        // 429 is compared as an integer and becomes ERR_SERVER_ACCESS_LIMIT; every
                        // other unlisted code, including other 2xx codes such as 201, becomes
                        // ERR_SERVER_NOT_FOUND.
                        result = PortCheckResult.ERR_SERVER_ACCESS_LIMIT;
                    }
                    else
                    {
                        result = PortCheckResult.ERR_SERVER_NOT_FOUND;
                    }
                    break;
            }

            return result;
        }
    }
}
