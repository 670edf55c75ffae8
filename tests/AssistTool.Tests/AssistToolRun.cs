using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace AssistTool.Tests
{
    /// <summary>
    /// AssistTool.exe を利用者と同じく mono で実行した結果
    /// </summary>
    class AssistToolRun
    {
        public int ExitCode;
        public string Output;
        public int ProcessId;

        /// <summary>
        /// 実行する (registryPath: このプロセス専用の Mono レジストリ)
        /// </summary>
        public static AssistToolRun Start(string args, string registryPath = null)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AssistTool.exe") + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            info.EnvironmentVariables["LANG"] = "C.UTF-8";
            if (registryPath != null)
            {
                info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registryPath;
            }
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return new AssistToolRun { ExitCode = process.ExitCode, Output = output, ProcessId = process.Id };
            }
        }
    }
}
