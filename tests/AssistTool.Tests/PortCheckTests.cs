/*
 * Runs TCP and UDP checks against the default check server and OpenVPN and expects one "-RESULT"
 * line per port, Success or NG, then exit code 0. Without a count the TCP check covers two ports
 * and the UDP check twenty.
 */
using System.Linq;
using Xunit;

namespace AssistTool.Tests
{
    /// <summary>
    /// stubs/start で起動したチェックサーバ(スタンドイン)と OpenVPN に対するポートチェック
    /// </summary>
    public class PortCheckTests
    {
        [Fact]
        public void TcpCheckReportsEachOpenVPNPortSuccess()
        {
            // Waiting for both ports keeps a restart left by an earlier test from turning a
            // Success into NG.
            AssistToolRun.WaitForListening(20000, 20001);
            AssistToolRun run = AssistToolRun.Start("-t localhost 20000");

            Assert.Contains("-RESULT TCP 20000 Success.\n-RESULT TCP 20001 Success.\n", run.Output);
            Assert.Contains("-END", run.Output);
            Assert.Equal(0, run.ExitCode);
        }

        [Fact]
        public void TcpCheckReportsNGWhereNothingListens()
        {
            AssistToolRun.WaitForListening(20000, 20001);
            AssistToolRun run = AssistToolRun.Start("-t localhost 19999");

            // Starting at 19999 covers 19999 and 20000; nothing listens on 19999, so its connect
            // fails and it is NG.
            Assert.Contains("-RESULT TCP 19999 NG.\n-RESULT TCP 20000 Success.\n", run.Output);
            Assert.Equal(0, run.ExitCode);
        }

        [Theory]
        [InlineData("20100 3", 3)]
        [InlineData("20100", 20)]
        public void UdpCheckReportsEachEchoedPortSuccess(string ports, int count)
        {
            AssistToolRun run = AssistToolRun.Start("-u localhost " + ports);

            for (int port = 20100; port < 20100 + count; port++)
            {
                Assert.Contains("-RESULT UDP " + port + " Success.\n", run.Output);
            }
            // Counting "-RESULT" lines also shows that no port outside the range is reported.
            Assert.Equal(count, run.Output.Split('\n').Count(line => line.StartsWith("-RESULT")));
            Assert.Equal(0, run.ExitCode);
        }
    }
}
