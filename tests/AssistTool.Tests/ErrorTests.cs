/*
 * Runs AssistTool.exe against servers chosen through a per-run Mono registry URL, or against a
 * local fake server, and checks that each failure prints its resource message as a whole line with
 * exit code 255. Runs given no registry directory reach the tool's default check server. The last
 * test calls ValueConverter directly to map HTTP status codes to PortCheckResult values.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AssistTool.Properties;
using AssistTool.src.Command;
using AssistTool.src.Common;
using Xunit;

namespace AssistTool.Tests
{
    /// <summary>
    /// サーバの選択(レジストリ URL)と各エラーメッセージ
    /// </summary>
    public class ErrorTests
    {
        /// <summary>
        /// HKLM\Software\Sony Corporation\AssistTool\URL を持つ、実行専用の Mono レジストリ
        /// </summary>
        private static string RegistryWithUrl(string url)
        {
            // A new GUID-named directory per call keeps each run's registry apart from the others.
            string path = Path.Combine(Path.GetTempPath(), "assisttool-registry-" + Guid.NewGuid().ToString("N"));
            // The directories mirror the key path below LocalMachine, and values.xml holds the
            // string value URL.
            string key = Path.Combine(path, "LocalMachine", "software", "sony corporation", "assisttool");
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"URL\" type=\"string\">" + url + "</value></values>");
            return path;
        }

        [Fact]
        public void RegistryUrlOverridesTheDefault()
        {
            // A second check server on port 8081 is used only through the registry URL, so a UDP
            // success shows the tool read that URL.
            string server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CheckServer.exe");
            using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + server + "\" 8081") { UseShellExecute = false }))
            {
                try
                {
                    AssistToolRun.WaitForListening(8081);
                    AssistToolRun run = AssistToolRun.Start("-u localhost 20100 1", RegistryWithUrl("http://localhost:8081"));

                    Assert.Contains("-RESULT UDP 20100 Success.\n", run.Output);
                    Assert.Equal(0, run.ExitCode);
                }
                finally
                {
                    // Killed in finally so port 8081 is freed even when an assertion fails.
                    process.Kill();
                }
            }
        }

        [Theory]
        [InlineData("http://nohost.invalid:8080/", "ErrMsgServerDNSResolution")]
        [InlineData("http://localhost:8099/", "ErrMsgConnectServer")]
        [InlineData("http://localhost:8080/wrong/", "ErrMsgConnectServer")]
        public void ServerFailurePrintsItsMessage(string url, string message)
        {
            AssistToolRun run = AssistToolRun.Start("-u localhost 20100 1", RegistryWithUrl(url));

            // The expected text is looked up by resource name, and the appended "\n" makes it
            // match the end of a line.
            Assert.Contains(Resources.ResourceManager.GetString(message) + "\n", run.Output);
            Assert.Equal(255, run.ExitCode);
        }

        /// <summary>
        /// 認証用文字列はすぐ返すが、ポートチェック要求にはタイムアウト(TimeOutPortCheckOneCheck_msec)の倍かかるサーバ
        /// </summary>
        [Theory]
        [InlineData("-t localhost 20000")]
        [InlineData("-u localhost 20100 1")]
        public void ServerSlowerThanThePortCheckTimeoutPrintsTimeout(string args)
        {
            // Every request to this fake server gets cookie "session=1" and an OK body with no
            // results, but only POSTs wait twice TimeOutPortCheckOneCheck_msec, so the auth GET
            // succeeds and only the port check request outlasts the timeout.
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:8082/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    if (context.Request.HttpMethod == "POST")
                    {
                        Thread.Sleep(int.Parse(Resources.TimeOutPortCheckOneCheck_msec) * 2);
                    }
                    context.Response.AddHeader("Set-Cookie", "session=1");
                    byte[] body = Encoding.UTF8.GetBytes("{\"message\":\"OK\",\"results\":[]}");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            try
            {
                AssistToolRun run = AssistToolRun.Start(args, RegistryWithUrl("http://localhost:8082"));

                Assert.Contains(Resources.ErrMsgServerTimeout + "\n", run.Output);
                Assert.Equal(255, run.ExitCode);
            }
            finally
            {
                // Closing frees port 8082 and ends the background loop, whose pending GetContext
                // then fails.
                listener.Close();
            }
        }

        [Fact]
        public void HostNameTheServerCannotResolvePrintsInvalidHostName()
        {
            // The check server's DNS lookup of this name fails and it answers "dns lookup error",
            // which the tool must report as an invalid host name.
            AssistToolRun run = AssistToolRun.Start("-u nohost.invalid 20100 1");

            Assert.Contains(Resources.ErrMsgInvalidHostName + "\n", run.Output);
            Assert.Equal(255, run.ExitCode);
        }

        [Fact]
        public void TcpCheckWithoutOpenVPNLogPrintsNotFoundOpenVPNFile()
        {
            // OpenVPNLogDirectoryPath is joined by plain concatenation, so it has to end with a
            // separator.
            string log = Resources.OpenVPNLogDirectoryPath + "openvpn0.log";
            // The log is moved aside rather than deleted and moved back in finally, so later TCP
            // tests still find it.
            File.Move(log, log + ".moved");
            try
            {
                AssistToolRun run = AssistToolRun.Start("-t localhost 20000");

                Assert.Contains(Resources.ErrMsgNotFoundOpenVPNFile + "\n", run.Output);
                Assert.Equal(255, run.ExitCode);
            }
            finally
            {
                File.Move(log + ".moved", log);
            }
        }

        [Theory]
        [InlineData(200, PortCheckResult.SUCCESS)]
        [InlineData(403, PortCheckResult.ERR_AUTHENTICATION)]
        [InlineData(404, PortCheckResult.ERR_SERVER_NOT_FOUND)]
        [InlineData(429, PortCheckResult.ERR_SERVER_ACCESS_LIMIT)]
        [InlineData(500, PortCheckResult.ERR_SERVER_NOT_FOUND)]
        public void HttpStatusCodeGivesItsResult(int code, PortCheckResult result)
        {
            Assert.Equal(result, ValueConverter.HttpStatusCodeToPortCheckResult((HttpStatusCode)code));
        }
    }
}
