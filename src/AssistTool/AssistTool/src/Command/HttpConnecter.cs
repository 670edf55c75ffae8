/*
 * Sends the generated port tokens to the check server and prints one result line per port.
 * HttpConnect blocks on PostRequest, which builds the JSON body, attaches the cookies stored in
 * ConfigurationInfo.HttpSetting, posts it and returns a status with the raw body. HttpConnect then
 * parses that body and turns the server's DNS lookup messages into ERR_INVALID_HOST_NAME. For TCP
 * it also confirms a successful port through OpenVPNChecker before printing.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AssistTool.src.Common;

namespace AssistTool.src.Command
{
    /// <summary>
    /// HTTP接続クラス
    /// </summary>
    public class HttpConnecter
    {
        // 入力設定情報
        private readonly ConfigurationInfo confInfo;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="info"> 入力情報 </param>
        public HttpConnecter(ConfigurationInfo info)
        {
            confInfo = info;
        }

        /// <summary>
        /// HTTP接続処理
        /// </summary>
        /// <param name="sendInfoList"> 送信ポート情報 </param>
        /// <returns></returns>
        public PortCheckResult HttpConnect(Dictionary<int,string> sendInfoList)
        {
            // 接続処理
            Task<Tuple<PortCheckResult, string>> postResult = this.PostRequest(confInfo, sendInfoList);
            // Reading Result blocks until PostRequest finishes; Item1 is the mapped status and
            // Item2 the body text, which may be filled even when the status is an error.
            PortCheckResult resultHttp = postResult.Result.Item1;
            string responseText = postResult.Result.Item2;
            Logger.Debug("POST response recieve. responseText :" + responseText);

            // The body is parsed whatever the HTTP status, so the DNS lookup messages tested next
            // are caught even in an error response, and they win over the status.
            JsonResponseBodyData responseData = JsonUtility.DeserializeJsonResponseData(responseText);
            // DNS解決に失敗した場合、サーバから送られるエラー文
            if (responseData != null &&
                (responseData.message == "dns lookup error" ||
                responseData.message.StartsWith("lookup") == true))
            {
                return PortCheckResult.ERR_INVALID_HOST_NAME;
            }
            // With an HTTP success but no parsed body, nothing is printed and SUCCESS is still
            // returned.
            if (resultHttp == PortCheckResult.SUCCESS && responseData != null)
            {
                foreach (var resultData in responseData.results)
                {
                    Logger.Debug("responseData.results. :" + resultData.port.ToString() + ", " + resultData.status);
                    // ポートチェック結果
                    if (sendInfoList.ContainsKey(resultData.port) == true)
                    {
                        // Only the exact status "success" counts; any other value prints NG.
                        string outStr = (resultData.status == "success") ? "Success." : "NG.";
                        string protocol = confInfo.CheckProtocol;

                        // OpenVPNログ文字列確認
                        if (outStr == "Success." && protocol == "TCP")
                        {
                            // TCPの場合のみ
                            if (OpenVPNChecker.CheckLogFile(resultData.port - confInfo.PortBeginNumber) == false)
                            {
                                // The log index is the offset from the first port. With
                                // PortBeginNumber 5000, only port 5000 maps to index 0 and is
                                // really checked, because CheckLogFile returns true for every
                                // other index.
                                outStr = "NG.";
                            }
                        }

                        // Example line: "-RESULT TCP 5000 Success."; lines follow the order in
                        // which the server lists the ports.
                        OutputControl.OutputMessage("-RESULT" + " " +
                                                    protocol + " " +
                                                    resultData.port.ToString() + " " +
                                                    outStr);
                    }
                    else
                    {
                        Logger.Warn("response is diffirence Post portnumber");
                    }
                }
            }
            // The HTTP-derived status is returned even when some ports printed NG; per-port
            // outcomes reach the user only through the printed lines.
            return resultHttp;
        }

        /// <summary>
        /// HTTP Postリクエスト
        /// </summary>
        /// <param name="confInfo"> 送信データ </param>
        /// <returns> Httpステータスコード </returns>
        private async Task<Tuple<PortCheckResult,string>> PostRequest(ConfigurationInfo confInfo, Dictionary<int, string> sendInfoList)
        {
            string retText = "";
            PortCheckResult retStatus = PortCheckResult.SUCCESS;

            // Sets the protocol on the process-wide ServicePointManager, so it applies to every
            // request in the process, GetSignWord's included.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // UseCookies is off so the Cookie headers added by hand below are sent as given, and
            // UseProxy is off so the request goes direct.
            using (var handler = new HttpClientHandler
            {
                UseCookies = false,
                UseProxy = false,
            })
            {
                using (HttpClient client = new HttpClient(handler))
                {
                    // 送信JSON作成
                    string sendBodyJson = JsonUtility.CreateJsonTextRequestData(confInfo, sendInfoList);

                    using (ByteArrayContent content = new ByteArrayContent(Encoding.UTF8.GetBytes(sendBodyJson)))
                    {
                        try
                        {
                            Logger.Debug("POST start. jsonText:" + sendBodyJson);

                            // Cookie情報の追加
                            foreach (var cookieData in confInfo.HttpSetting.CookieValue)
                            {
                                // Each entry is one raw Set-Cookie value captured by GetSignWord,
                                // added verbatim as a Cookie header.
                                client.DefaultRequestHeaders.Add("Cookie", cookieData);
                            }

                            // アクセス
                            using (HttpResponseMessage response = await client.PostAsync(confInfo.CheckURL, content))
                            {
                                retStatus = ValueConverter.HttpStatusCodeToPortCheckResult(response.StatusCode);

                                // ポートチェック結果の取得
                                retText = await response.Content.ReadAsStringAsync();

                                // The body is read before the status is tested so HttpConnect can
                                // still parse an error body; only a success with an empty body is
                                // downgraded to ERR_SERVER_NOT_FOUND.
                                if (retStatus == PortCheckResult.SUCCESS)
                                {
                                    if (retText == null || retText == "")
                                    {
                                        Logger.Debug("response body is empty.");
                                        retStatus = PortCheckResult.ERR_SERVER_NOT_FOUND;
                                    }
                                }
                                else
                                {
                                    Logger.Error("POST response error. code:" + response.StatusCode.ToString());
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Error("POST request Exception. message:" + e.Message);
                            // Any thrown error, such as a failed connection or a timeout, becomes
                            // ERR_SERVER_NOT_FOUND, and the body stays empty unless it was already
                            // read.
                            retStatus = PortCheckResult.ERR_SERVER_NOT_FOUND;
                        }
                    }
                }
            }
            return new Tuple<PortCheckResult, string>(retStatus, retText);
        }
    }
}
