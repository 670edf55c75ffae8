using System;
using System.Diagnostics;
using System.IO;

namespace AssistTool.src.Common
{
    /// <summary>
    /// デバッグログ出力クラス
    /// </summary>
    class AssistToolLoggerLibWrapper
    {
        /// <summary> ログファイルパス </summary>
        private string logPath_ = "";

        /// <summary>
        /// ログ識別用ID(プロセスID)の取得
        /// </summary>
        /// <returns>プロセスID</returns>
        public int GetIdForAssistTool()
        {
            return Process.GetCurrentProcess().Id;
        }

        /// <summary>
        /// 初期化(ログファイルを一時フォルダの ID とログ種別の名前にする)
        /// </summary>
        /// <param name="id">ログ識別用ID</param>
        /// <param name="tag">ログ種別</param>
        public void Init(int id, string tag)
        {
            logPath_ = Path.Combine(Path.GetTempPath(), "AssistTool" + tag + id.ToString() + ".log");
        }

        /// <summary>
        /// インフォログ出力
        /// </summary>
        /// <param name="msg">ログ</param>
        public void InfoLog(string msg)
        {
            WriteLog("INFO", msg);
        }

        /// <summary>
        /// ワーニングログ出力
        /// </summary>
        /// <param name="msg">ログ</param>
        public void WarnLog(string msg)
        {
            WriteLog("WARN", msg);
        }

        /// <summary>
        /// エラーログ出力
        /// </summary>
        /// <param name="msg">ログ</param>
        public void ErrorLog(string msg)
        {
            WriteLog("ERROR", msg);
        }

        /// <summary>
        /// デバッグログ出力
        /// </summary>
        /// <param name="msg">ログ</param>
        public void DebugLog(string msg)
        {
            WriteLog("DEBUG", msg);
        }

        /// <summary>
        /// ログファイルへの1行追記
        /// </summary>
        /// <param name="level">ログレベル</param>
        /// <param name="msg">ログ</param>
        private void WriteLog(string level, string msg)
        {
            File.AppendAllText(logPath_, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " [" + level + "] " + msg + Environment.NewLine);
        }
    }
}
