/*
 * Entry point: hands the command-line arguments to PortCheckExecuter and returns its result as the
 * exit code, 0 on success.
 */
using AssistTool.src;
using AssistTool.src.Command;
using AssistTool.src.Common;
using AssistTool.Properties;


namespace AssistTool
{
    class Program
    {
        static int Main(string[] args)
        {
            PortCheckExecuter executer = new PortCheckExecuter();
            return executer.PortCheckExecute(args);
        }
    }
}
