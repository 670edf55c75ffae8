/*
 * Runs the TCP check: the HTTP request to the check server and PortCount connection tasks run in
 * parallel under one overall time limit. Initialize must be called first so that confInfo is set.
 * Before any task starts, a log backup is taken for each port index; the first failure ends the
 * check with ERR_NOT_FOUND_OPENVPN. Only the HTTP task's result decides the returned value.
 */
using AssistTool.src.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace AssistTool.src.Command
{
    class TCPChecker : IPortCheckCommand
    {
        //宣言など
        ConfigurationInfo confInfo;



        //パブリックメソッド


        /// <summary>
        /// 初期化用のメソッド
        /// </summary>
        /// <param name="info">（1.取得した）決め打ち文字列</param>
        public void Initialize(ConfigurationInfo info)
        {
            // Stores the shared settings by reference; later changes to info are seen by Execute.
            confInfo = info;
        }



        /// <summary>
        /// TCPポートチェックを行います。
        /// </summary>
        /// <returns>チェックの結果を返却する</returns>
        public PortCheckResult Execute()
        {
            //http経由で行うチェックを行うクラスを初期化する。
            HttpConnecter conn = new HttpConnecter(confInfo);
            List<Task<PortCheckResult>> tasks = new List<Task<PortCheckResult>>();


            //2.チェック用のデータを作る
            //key=ポート番号、value=データ

            Dictionary<int, string> sendInfoArray = SendDataCreator.createSendData(confInfo.PortBeginNumber, confInfo.PortCount);


            //ログファイルのバックアップを行う
            for (int index = 0; index < confInfo.PortCount; index++)
            {
                // Runs for indexes 0 to PortCount-1 and stops at the first failed backup; no
                // network work has started at that point.
                if (!OpenVPNChecker.LogFileBackUp(index))
                {
                    return PortCheckResult.ERR_NOT_FOUND_OPENVPN;
                }
            }


            //3.HTTP通信要求をタスクに追加
            Task<PortCheckResult> httpTask = Task.Factory.StartNew<PortCheckResult>(() => conn.HttpConnect(sendInfoArray), TaskCreationOptions.LongRunning);
            // The HTTP task is added first, so it is always at index 0 of the array that Execute
            // waits on and reads.
            tasks.Add(httpTask);


            //4-1.TCP通信要求をタスクに追加
            for (int index = 0; index < confInfo.PortCount; index++)
            {
                Task<PortCheckResult> task = Task.Factory.StartNew<PortCheckResult>(TCPConnect, TaskCreationOptions.LongRunning);
                tasks.Add(task);
            }



            try
            {
                Task<PortCheckResult>[] taskswait = tasks.ToArray();
                // The limit is parsed from a resource string on each call and covers all tasks
                // together. When it expires, ERR_TIMEOUT is returned and the unfinished tasks keep
                // running, since none is cancelled.
                if (!Task.WaitAll(taskswait, int.Parse(Properties.Resources.TimeOutPortCheckOneCheck_msec)))
                {
                    return PortCheckResult.ERR_TIMEOUT;
                }
                // Only the HTTP task's result is inspected; the connection tasks' results are
                // never read.
                PortCheckResult httptaskResult = taskswait[0].Result;

                if (httptaskResult != PortCheckResult.SUCCESS)
                {
                    Logger.Info("http connect task failed.");
                    return httptaskResult;
                }
            }
            catch (Exception e)
            {
                // Task.WaitAll throws an AggregateException if any task faulted, and that case is
                // also reported as ERR_TIMEOUT.
                Logger.Warn("TaskWaitAll Exception. maybe timeout :" + e.Message);
                return PortCheckResult.ERR_TIMEOUT;
            }

            return PortCheckResult.SUCCESS;
        }


        //##########
        //非同期処理部
        //##########



        /// <summary>
        /// TCP通信要求用非同期メソッド。
        /// </summary>
        private PortCheckResult TCPConnect()
        {
            return PortCheckResult.SUCCESS;
        }

    }
}
