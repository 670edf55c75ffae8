/*
 * Starts AssistTool.exe under mono, optionally with its own Mono registry, waits for it and keeps
 * its exit code, stdout and process id; WaitForListening polls the kernel TCP table until ports
 * listen.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

// 実行どうしはポート、OpenVPN ログ、証明書ストアを共有するので、一つずつ実行する
[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
            // The exe path is quoted so a base directory with spaces stays one argument; args is
            // appended as given.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AssistTool.exe") + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            // A UTF-8 locale makes the child write UTF-8, matching StandardOutputEncoding.
            info.EnvironmentVariables["LANG"] = "C.UTF-8";
            if (registryPath != null)
            {
                info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registryPath;
            }
            using (Process process = Process.Start(info))
            {
                // Stdout is read to the end before WaitForExit, since waiting first could block
                // once the pipe buffer fills.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return new AssistToolRun { ExitCode = process.ExitCode, Output = output, ProcessId = process.Id };
            }
        }

        /// <summary>
        /// ポートが待ち受けるまで待つ (stubs/start の OpenVPN は接続毎に再起動して約 1 秒閉じる)
        /// </summary>
        public static void WaitForListening(params int[] ports)
        {
            // A listening IPv4 socket appears as hex port, remote 00000000:0000 and state 0A, e.g.
            // 20000 gives ":4E20 00000000:0000 0A"; after 50 tries of 100 ms it returns without
            // failing.
            for (int count = 0; count < 50 && !ports.All(port => File.ReadAllText("/proc/net/tcp").Contains(":" + port.ToString("X4") + " 00000000:0000 0A")); count++)
            {
                Thread.Sleep(100);
            }
        }
    }
}
