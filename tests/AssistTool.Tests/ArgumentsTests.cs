/*
 * Runs AssistTool.exe through AssistToolRun with malformed arguments and checks the first output
 * line and exit code 255; a second test checks that a normal run appends an INFO line to its debug
 * log.
 */
using System.IO;
using Xunit;

namespace AssistTool.Tests
{
    public class ArgumentsTests
    {
        [Theory]
        [InlineData("-t localhost", "Usage: .exe [-t|-u] HostName PortNumber {PortCount} ")]
        [InlineData("-x localhost 20000", "Usage: .exe [-t|-u] HostName PortNumber {PortCount} ")]
        [InlineData("-u localhost 1000", "(PortNumber:1000) cannot use this number. select between 1024 to 65516.")]
        [InlineData("-t localhost 20000 two", "(Count:two) is invalid Number.")]
        [InlineData("-t localhost 20000 3", "(Count:3) cannot use this number. select between 1 to 2.")]
        public void WrongArgumentsPrintTheirMessageAndFail(string args, string message)
        {
            AssistToolRun run = AssistToolRun.Start(args);

            // Only the first output line is compared; anything printed after it is ignored.
            Assert.Equal(message, run.Output.Split('\n')[0]);
            Assert.Equal(255, run.ExitCode);
        }

        [Fact]
        public void RunWritesItsDebugLog()
        {
            AssistToolRun run = AssistToolRun.Start("-u localhost 20100 1");

            // This is the name AssistToolLoggerLibWrapper.Init builds from tag "_dbg_" and the
            // process id, which for a mono run is run.ProcessId.
            string log = File.ReadAllText(Path.Combine(Path.GetTempPath(), "AssistTool_dbg_" + run.ProcessId + ".log"));
            Assert.Contains("[INFO] Int32 PortCheckExecute(System.String[]),: Parse Args. Testserver:", log);
        }
    }
}
