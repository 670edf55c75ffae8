// スタンドイン: ポートチェックサーバの代替 (本物のサーバはここでは利用できないため)。
// localhost の指定ポート(既定 8080)で、AssistTool が呼ぶ API だけを実際の処理で返す。
//   GET  認証用文字列の発行 (Cookie のセッションに保持)
//   POST 署名の検証後、ホスト名の各ポートへ TCP で接続するか (OpenVPN)、UDP でデータを送って返ってくるか
//        (ストリーミング) を確かめ、結果を JSON で返す
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CheckServer
{
    class Program
    {
        const string UrlGetAPIAuth = "hlsapi/angel/service/auth_cert/asstool_authentication_cert";
        const string UrlPostAPIOpenvpn = "hlsapi/angel/service/match_checkconnect_openvpn/put_openvpn_checkconnect";
        const string UrlPostAPIStreaming = "hlsapi/angel/service/match_checkconnect_streaming/post_streaming_checkconnect";

        // セッションID -> 認証用文字列
        static readonly ConcurrentDictionary<string, string> sessions = new ConcurrentDictionary<string, string>();

        static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + (args.Length > 0 ? args[0] : "8080") + "/");
            listener.Start();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string body = "";
                try
                {
                    context.Response.StatusCode = Handle(context, out body);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        static int Handle(HttpListenerContext context, out string body)
        {
            body = "";
            string path = context.Request.Url.AbsolutePath.TrimStart('/');
            if (context.Request.HttpMethod == "GET" && path == UrlGetAPIAuth)
            {
                string session = Guid.NewGuid().ToString("N");
                body = Guid.NewGuid().ToString("N");
                sessions[session] = body;
                context.Response.AddHeader("Set-Cookie", "session=" + session + "; Path=/");
                return 200;
            }
            if (context.Request.HttpMethod != "POST" || (path != UrlPostAPIOpenvpn && path != UrlPostAPIStreaming))
            {
                return 404;
            }

            JObject request = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
            if (!Verify(context.Request.Headers["Cookie"], request))
            {
                return 403;
            }
            string hostName = (string)request["hostname"];
            try
            {
                Dns.GetHostAddresses(hostName);
            }
            catch (Exception)
            {
                body = JsonConvert.SerializeObject(new { message = "dns lookup error", results = new object[0] });
                return 200;
            }

            var checks = request["data"].Select(item => Task.Factory.StartNew(() => new
            {
                port = (int)item["port"],
                status = (path == UrlPostAPIOpenvpn ? TcpReaches(hostName, (int)item["port"]) : UdpEchoes(hostName, (int)item["port"], (string)item["data"])) ? "success" : "failure",
            }, TaskCreationOptions.LongRunning)).ToArray();
            body = JsonConvert.SerializeObject(new { message = "OK", results = checks.Select(task => task.Result) });
            return 200;
        }

        // Cookie のセッションが発行済みで、署名が (認証用文字列 + "XDCAMair") の証明書の鍵による RSA SHA-256 署名か
        static bool Verify(string cookie, JObject request)
        {
            string word = null;
            foreach (string part in (cookie ?? "").Split(';').Select(p => p.Trim()))
            {
                if (part.StartsWith("session="))
                {
                    sessions.TryGetValue(part.Substring("session=".Length), out word);
                }
            }
            try
            {
                X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String((string)request["cert"]));
                string hex = (string)request["signature"];
                byte[] signature = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
                using (RSA rsa = cert.GetRSAPublicKey())
                {
                    return word != null && rsa.VerifyData(Encoding.UTF8.GetBytes(word + "XDCAMair"), signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        // TCP 接続できたか (OpenVPN は 1 秒毎に accept してログを書くので、それまで接続を保つ)
        static bool TcpReaches(string hostName, int port)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(hostName, port);
                    Thread.Sleep(1200);
                }
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        // UDP で送ったデータが、そのポートから返ってきたか (ツールがポートを開くまで、1 秒ほど送り直す)
        static bool UdpEchoes(string hostName, int port, string data)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            using (UdpClient client = new UdpClient())
            {
                client.Client.ReceiveTimeout = 200;
                for (int count = 0; count < 5; count++)
                {
                    try
                    {
                        client.Send(bytes, bytes.Length, hostName, port);
                        IPEndPoint from = null;
                        if (client.Receive(ref from).SequenceEqual(bytes) && from.Port == port)
                        {
                            return true;
                        }
                    }
                    catch (SocketException)
                    {
                    }
                }
            }
            return false;
        }
    }
}
