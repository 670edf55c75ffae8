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
            AssistToolRun.WaitForOpenVPN();
            AssistToolRun run = AssistToolRun.Start("-t localhost 20000");

            Assert.Contains("-RESULT TCP 20000 Success.\n-RESULT TCP 20001 Success.\n", run.Output);
            Assert.Contains("-END", run.Output);
            Assert.Equal(0, run.ExitCode);
        }

        [Fact]
        public void TcpCheckReportsNGWhereNothingListens()
        {
            AssistToolRun.WaitForOpenVPN();
            AssistToolRun run = AssistToolRun.Start("-t localhost 19999");

            Assert.Contains("-RESULT TCP 19999 NG.\n-RESULT TCP 20000 Success.\n", run.Output);
            Assert.Equal(0, run.ExitCode);
        }
    }
}
