/*
 * Confirms a TCP connection by watching a log file. LogFileBackUp copies the log at index 0 into
 * the temp folder, and CheckLogFile later copies it again and looks for a connection line in the
 * text added since the backup. CheckLogFile depends on the backup existing and deletes both temp
 * copies when done, so each check needs a fresh LogFileBackUp call first. Any index other than 0
 * is treated as success without touching files.
 */
using System;
using AssistTool.src.Common;
using AssistTool.Properties;

namespace AssistTool.src.Command
{
    class OpenVPNChecker
    {
        /// <summary>
        /// OpenVPNログファイル退避
        /// </summary>
        public static bool LogFileBackUp(int fileIndex)
        {
            // 先頭のログファイルのみ扱う
            if (fileIndex != 0)
            {
                // 処理なし
                return true;
            }
            // The copy overwrites any earlier backup; a failure, such as a missing log, is logged
            // and reported as false.
            try
            {
                // 退避
                System.IO.File.Copy(
                    Resources.OpenVPNLogDirectoryPath + "openvpn" + fileIndex.ToString() + ".log",
                    System.IO.Path.GetTempPath() + "openvpn_backup" + fileIndex.ToString() + ".log",
                    true);
            }
            catch (Exception e)
            {
                Logger.Error("copy openVpnLogFile Exception. msg:" + e.Message);
                return false;
            }

            return true;
        }
        /// <summary>
        /// OpenVPNログファイル確認
        /// </summary>
        public static bool CheckLogFile(int fileIndex)
        {
            // 先頭のログファイルのみ扱う
            if (fileIndex != 0)
            {
                // 処理なし
                return true;
            }

            // 退避したログファイルとの差分の確認
            string backPath = System.IO.Path.GetTempPath() + 
                "openvpn_backup" + fileIndex.ToString() + ".log";
            string newPath  = System.IO.Path.GetTempPath() + 
                "openvpn_new" + fileIndex.ToString() + ".log";
            try
            {
                System.IO.File.Copy(
                    Resources.OpenVPNLogDirectoryPath + "openvpn" + fileIndex.ToString() + ".log",
                    newPath,
                    true);

                // Without a prior backup this open throws, and the catch reports false.
                using (System.IO.StreamReader _first = new System.IO.StreamReader(backPath))
                {
                    using (System.IO.StreamReader _second = new System.IO.StreamReader(newPath))
                    {
                        string firstString = _first.ReadToEnd();
                        string secondString = _second.ReadToEnd();

                        // A new copy no longer than the backup means nothing was appended, for
                        // example 1200 characters against 1200.
                        if (secondString.Length - firstString.Length <= 0)
                        {
                            Logger.Error("openvpn logfile size is no difference.");
                            return false;
                        }

                        // Drops the first backup-length characters, so with 1200 and 1500
                        // characters only the last 300 are searched.
                        secondString = secondString.Substring(firstString.Length);
                        if (secondString.IndexOf("TCP connection established") < 0)
                        {
                            Logger.Error("openvpn logfile not found connection log.");
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("check openVpnLogFile Exception. msg:" + e.Message);
                return false;
            }
            finally
            {
                // Both temp files are deleted after every check, whatever the outcome; a failed
                // delete is only logged and does not change the result.
                try
                {
                    System.IO.File.Delete(backPath);
                    System.IO.File.Delete(newPath);
                }
                catch (Exception e)
                {
                    Logger.Error("check openVpnLogFile delete failed. msg:" + e.Message);
                }
            }

            return true;
        }
    }
}
