/*
 * Static logging front end over AssistToolLoggerLibWrapper. The static constructor creates and
 * initializes one shared wrapper on first use. Each level method takes a common lock before
 * passing the message on, so concurrent callers never enter the wrapper at the same time. Each
 * message is prefixed with the calling file name, method and line taken from the stack.
 */
using System;
using System.Diagnostics;
using AssistTool.Properties;


namespace AssistTool.src.Common
{
    /// <summary>
    /// ログ出力クラス
    /// </summary>
    class Logger
    {
        /// <summary> 内部ログクラス </summary>
        static AssistToolLoggerLibWrapper debug_;
        static object lock_obj_;

        /// <summary> ロギングファイル出力レベル </summary>
        private enum LogLevel
        {
            /// エラー
            Error = 0,
            /// 警告
            Warning,
            /// インフォ
            Info,
            /// デバッグ
            Debug,
        };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        static Logger()
        {
            lock_obj_ = new object();
            debug_ = new AssistToolLoggerLibWrapper();
            int processId = debug_.GetIdForAssistTool();
            debug_.Init(processId, "_dbg_");
        }

        /// <summary>
        /// デバッグログ情報を出力する
        /// </summary>
        /// <param name="msg">ログ</param>
        public static void Info(string msg)
        {
            // ログ出力
            lock (lock_obj_)
            {
                debug_.InfoLog(createLogMessage(msg));
            }
        }

        /// <summary>
        /// エラー情報を出力する
        /// </summary>
        /// <param name="msg">ログ</param>
        public static void Error(string msg)
        {
            // ログ出力
            lock (lock_obj_)
            {
                debug_.ErrorLog(createLogMessage(msg));
            }
        }

        /// <summary>
        /// ワーニング情報を出力する
        /// </summary>
        /// <param name="msg">ログ</param>
        public static void Warn(string msg)
        {
            // ログ出力
            lock (lock_obj_)
            {
                debug_.WarnLog(createLogMessage(msg));
            }
        }

        /// <summary>
        /// デバッグ情報を出力する
        /// </summary>
        /// <param name="msg">ログ</param>
        public static void Debug(string msg)
        {
            // ログ出力
            lock (lock_obj_)
            {
                debug_.DebugLog(createLogMessage(msg));
            }
        }

        /// <summary>
        /// ログメッセージ作成
        /// </summary>
        /// <param name="msg">ログ</param>
        /// <returns>出力ログ文字列</returns>
        private static string createLogMessage(string msg)
        {
            // 呼び出し元メソッド情報
            StackFrame sf = new StackFrame(2, true);
            // Frame 2 skips createLogMessage and the public level method, reaching the code that
            // called Logger; the level methods must keep calling this directly or the wrong frame
            // is reported.
            string file = sf.GetFileName();
            string[] fileParams = (file != null) ? file.Split('\\') : null;
            // Only the part after the last backslash is kept, so a full Windows path reduces to
            // the bare file name.
            string fileName = (fileParams != null) ? fileParams[fileParams.Length - 1] : "";
            System.Reflection.MethodBase methodName = sf.GetMethod();
            int line = sf.GetFileLineNumber();

            // 呼び出し元ファイル情報、メソッド情報、行数情報
            string retStr = String.Format(
                "{0}{1}{2}",
                (fileName != "") ? fileName + "," : fileName,
                (methodName != null) ? methodName + "," : "",
                (line != 0) ? line.ToString() : ""
                ) + ": " + msg;
            return retStr;
        }
    }
}
