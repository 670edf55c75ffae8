/*
 * Runs the UDP check: it sends the port/data list to the check server over HTTP while one task per
 * port waits for a datagram on that port and echoes it back. Initialize must be called first so
 * that confInfo is set. All tasks run together under one overall time limit, and only the HTTP
 * task's result becomes the return value. Each UDP task binds, receives with a timeout, then
 * connects to the sender and sends the received bytes back five times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Net;
using AssistTool.src.Common;
using System.Threading;

namespace AssistTool.src.Command
{
    class UDPChecker : IPortCheckCommand
    {
        //1.UDPチェックが行われたら、設定に基づいた情報を取得します。
        //2.チェック用データを作る。
        //3.http経由で、チェックを行うサーバに送信する。
        //4.UDPソケットを開いて受信を待ちます。
        //5.受信したデータを送り返します。




        //宣言など
        ConfigurationInfo confInfo;



        //パブリックメソッド


        /// <summary>
        /// 初期化用のメソッド
        /// </summary>
        /// <param name="info">（1.取得した）決め打ち文字列</param>
        public void Initialize(ConfigurationInfo info)
        {
            // Stores the shared settings by reference for use by Execute.
            confInfo = info;
        }



        /// <summary>
        /// UDPポートチェックを行います。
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

            //実際にHTTP送信と並列で行う

            //3.HTTP通信要求をタスクに追加
            Task<PortCheckResult> httpTask = Task.Factory.StartNew<PortCheckResult>(() => conn.HttpConnect(sendInfoArray), TaskCreationOptions.LongRunning);
            tasks.Add(httpTask);


            //4-1.UDP通信要求をタスクに追加
            foreach (KeyValuePair<int, string> pair in sendInfoArray)
            {
                // Since C# 5 each foreach iteration has its own pair variable, so each task gets
                // its own port and data. With PortCount 0 only the HTTP task runs.
                Task<PortCheckResult> task = Task.Factory.StartNew<PortCheckResult>(() => UDPConnect(pair.Key, pair.Value), TaskCreationOptions.LongRunning);
                tasks.Add(task);
            }


            try
            {
                Task<PortCheckResult>[] taskswait = tasks.ToArray();
                // A single limit covers the HTTP task and every UDP task; on expiry ERR_TIMEOUT is
                // returned and the tasks keep running, since none is cancelled.
                if (!Task.WaitAll(taskswait, int.Parse(Properties.Resources.TimeOutPortCheckOneCheck_msec)))
                {
                    return PortCheckResult.ERR_TIMEOUT;
                }
                // Index 0 is the HTTP task because it was added first; the UDP tasks' own results
                // are not read here.
                PortCheckResult httptaskResult = taskswait[0].Result;

                if (httptaskResult != PortCheckResult.SUCCESS)
                {
                    Logger.Info("http connect task failed.");
                    return httptaskResult;
                }
            }
            catch (Exception e)
            {
                Logger.Warn("TaskWaitAll Exception. maybe timeout :" + e.Message);
                return PortCheckResult.ERR_TIMEOUT;
            }

            return PortCheckResult.SUCCESS;
        }


        //##########
        //非同期処理部
        //##########
        /// <summary>
        /// UDPポート接続チェック用
        /// 受信したデータを送り返す。
        /// </summary>
        /// <param name="portNumber">待ち受けるポート番号</param>
        /// <param name="sendData">作成済みの送信データ</param>
        /// <returns>チェックの結果</returns>
        private PortCheckResult UDPConnect(int portNumber, string sendData)
        {
            //送信データは作成済みで受け取る。(http側で行う)
            IPEndPoint localIPEndPoint = new IPEndPoint(System.Net.IPAddress.Any, portNumber);

            Logger.Debug("UDPConnect PortNumber: " + portNumber);

            // Receive overwrites this with the sender's address and port, which become the echo
            // target.
            IPEndPoint remoteEP = new IPEndPoint(System.Net.IPAddress.Any, 0);

            Logger.Debug("UDPConnect start.");

            try
            {
                // Binding fails if the port is already in use; that exception lands in the catch
                // below and is reported as ERR_TIMEOUT.
                using (UdpClient client = new UdpClient(localIPEndPoint))
                {
                    //先に受信処理を行い、受信に成功したら送信を行います。

                    Logger.Debug("UDP read...");
                    // Without this timeout Receive would block indefinitely; on expiry it throws a
                    // SocketException, which gives ERR_TIMEOUT.
                    client.Client.ReceiveTimeout = int.Parse(Properties.Resources.TimeOutUDPReceive_msec);
                    byte[] rcdData = client.Receive(ref remoteEP);

                    Logger.Debug("client.Receive end");

                    string result = Encoding.UTF8.GetString(rcdData);
                    Logger.Debug("UDP read success. data:" + result);

                    //チェック
                    if (result != sendData)
                    {
                        // A mismatch is only logged; the check continues and the received bytes,
                        // not sendData, are echoed.
                        Logger.Info("UDP data receive. but different data. :" + result);
                    }


                    //同じデータを複数回送る。
                    client.Client.SendTimeout = int.Parse(Properties.Resources.TimeOutUDPSend_msec);
                    // Connecting fixes the default destination to the sender, so Send needs no
                    // endpoint argument.
                    client.Connect(remoteEP);
                    // Five sends 100 ms apart add about 500 ms of sleeping per port, which counts
                    // against the overall WaitAll limit.
                    for (int cnt = 0; cnt < 5; cnt++)
                    {
                        Logger.Debug("UDP send...");
                        client.Send(rcdData, rcdData.Length);
                        System.Threading.Thread.Sleep(100);
                    }
                }
            }
            catch (Exception e)
            {
                // Every exception here (bind, receive timeout, send) is mapped to ERR_TIMEOUT.
                Logger.Error("UDP Exception. maybe timeout. :" + e.Message);
                return PortCheckResult.ERR_TIMEOUT;
            }


            return PortCheckResult.SUCCESS;
        }

    }
}
