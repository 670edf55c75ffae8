/*
 * Runs one port check from the command line in a fixed order. ParseArgs validates the arguments
 * into a ConfigurationInfo, InputChecker confirms the host, and HttpSettingsCreator adds the
 * certificate, signature and cookies. CommandFactory then supplies the TCP or UDP checker, which
 * is initialized and executed. Each step needs the ConfigurationInfo filled by the steps before
 * it, and the first failure stops the run. The method returns 0 only when Execute reports SUCCESS
 * and -1 in every other case.
 */
using System.Collections.Generic;
using AssistTool.src.Command;
using AssistTool.src.Common;
using AssistTool.Properties;

namespace AssistTool.src
{
    /// <summary>
    ///  ポートチェック実行クラス
    /// </summary>
    class PortCheckExecuter
    {
        private void Usage()
        {
            OutputControl.OutputMessage("Usage: .exe [-t|-u] HostName PortNumber {PortCount} ");
            OutputControl.OutputMessage(" [-t|-u]      : select protocol. (TCP or UDP) ");
            OutputControl.OutputMessage(" [HostName]   : external host name.");
            OutputControl.OutputMessage(" [PortNumber] : port check begin number.");
            OutputControl.OutputMessage(" {PortCount}  : range of port. (default TCP->2 UDP->20)");
        }

        /// <summary>
        /// ポートチェック実行処理
        /// </summary>
        /// <param name="args"> コマンドライン引数 </param>
        /// <returns> 実行結果 </returns>
        public int PortCheckExecute(string[] args)
        {
            // Starts as -1 so every early return reports failure; only the Execute success branch
            // sets it to 0.
            int retCode = -1;
            CommandFactory factory = new CommandFactory();
            ConfigurationInfo setInfo = ParseArgs(args);
            // Null means ParseArgs rejected the arguments and has already printed why, so nothing
            // else is printed here.
            if (setInfo != null)
            {
                OutputControl.OutputMessage("\nchecking...\n");
                OutputControl.OutputMessage("==============================================");

                Logger.Info("Parse Args. Testserver:" + setInfo.CheckURL + ", Protocol:" + setInfo.CheckProtocol + ", HostName:" + setInfo.HostName +
                        ", Portnumber:" + setInfo.PortBeginNumber + ", Count:" + setInfo.PortCount);

                // DNS解決チェック
                if (InputChecker.DNSCheck(setInfo.FQDN) == false)
                {
                    // Failures before Execute return at once, without the closing banner and the
                    // "-END" line.
                    Logger.Error("DNS resolution error. fqdn:" + setInfo.FQDN);
                    OutputControl.OutputErrorMessage(PortCheckResult.ERR_DNS_RESOLUTION);
                    return retCode;
                }

                // HttpSettingsの作成
                HttpSettingsCreator httpCreator = new HttpSettingsCreator();
                // Passed by ref so the creator can store the HttpSetting that the checker's
                // requests later read.
                PortCheckResult create = httpCreator.CreateSettings(ref setInfo);
                if (create != PortCheckResult.SUCCESS)
                {
                    Logger.Error("create HttpSettings failed.");
                    OutputControl.OutputErrorMessage(create);
                    return retCode;
                }

                // ポートチェック実行
                IPortCheckCommand cmd = factory.Create(setInfo.Type);
                // Null comes from an UNKNOWN or unmapped Type; this path only logs and prints no
                // message to the user.
                if (cmd == null)
                {
                    Logger.Error("create checker failed.");
                    return retCode;
                }

                cmd.Initialize(setInfo);
                Logger.Info("checker execute start. countNum:" + setInfo.PortCount.ToString());
                PortCheckResult execResult = cmd.Execute();
                if (execResult != PortCheckResult.SUCCESS)
                {
                    Logger.Debug("checker execute break;");
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    // The host name is passed so that ERR_INVALID_HOST_NAME can name it; other
                    // results ignore it.
                    param.Add("hostName", setInfo.HostName);
                    OutputControl.OutputErrorMessage(execResult, param);
                }
                else
                {
                    retCode = 0;
                }

                OutputControl.OutputMessage("==============================================");
                OutputControl.OutputMessage("-END ");
                Logger.Info("PortCheckExecute END");
            }
            factory = null;
            return retCode;
        }

        /// <summary>
        /// コマンドライン引数の解析処理
        /// </summary>
        /// <param name="args"> コマンドライン引数 </param>
        /// <returns> 解析結果(失敗時はNULL) </returns>
        private ConfigurationInfo ParseArgs(string[] args)
        {
            ConfigurationInfo retInfo = new ConfigurationInfo();
            // 引数処理
            int argsIndex = 0;
            // Accepts three or four arguments: protocol flag, host name, first port and an
            // optional port count.
            if (args.Length < 3 || args.Length > 4)
            {
                Usage();
                return null;
            }

            // 引数1. TCP/UDP 選択
            string strType = args[argsIndex++];
            // Flags are matched exactly in either case, -t/-T or -u/-U; anything else prints
            // usage.
            retInfo.isTCP = (strType == "-t" || strType == "-T");
            retInfo.isUDP = (strType == "-u" || strType == "-U");
            if (retInfo.isTCP == false && retInfo.isUDP == false)
            {
                Usage();
                return null;
            }

            // 引数2.ホスト名
            retInfo.HostName = args[argsIndex++];

            // 引数4.ポート数（任意）
            int portCount = retInfo.PortCountDefault;
            // The count is parsed before the port because the upper port limit depends on it;
            // PortCountDefault serves both as the default and as the largest allowed count.
            if (args.Length == 4)
            {
                if (int.TryParse(args[args.Length - 1], out portCount) == false)
                {
                    // A bad count prints a message without the usage text.
                    OutputControl.OutputMessage("(Count:" + args[args.Length - 1] + ") is invalid Number.");
                    return null;
                }
                else if (portCount <= 0 || retInfo.PortCountDefault < portCount)
                {
                    OutputControl.OutputMessage("(Count:" + portCount.ToString() + ") cannot use this number. select between 1 to " + retInfo.PortCountDefault + ".");
                    return null;
                }
            }
            retInfo.PortCount = portCount;

            // 引数3. 開始ポート
            int beginNum = 0;
            int minNum = 1024;
            // Keeps the whole range within 65535: with a count of 20 the largest start is 65535 -
            // 19 = 65516, covering 65516 to 65535.
            int maxNum = (65535 - (retInfo.PortCount - 1));
            // argsIndex is 2 here, so this reads the third argument; the optional count was
            // already read from the last position.
            if (int.TryParse(args[argsIndex++], out beginNum) == false)
            {
                OutputControl.OutputMessage("(PortNumber:" + args[argsIndex - 1] + ") is invalid Number.");
                return null;
            }
            else if (beginNum < minNum || maxNum < beginNum)
            {
                OutputControl.OutputMessage("(PortNumber:" + beginNum.ToString() + ") cannot use this number. select between " + minNum + " to " + maxNum + ".");
                return null;
            }
            retInfo.PortBeginNumber = beginNum;

            return retInfo;
        }
    }
}
