/*
 * Builds the port-to-token map sent to the check server, with one random 64-character hex token
 * for each port in a consecutive range.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using AssistTool.src.Common;
using AssistTool.Properties;

namespace AssistTool.src.Command
{
    /// <summary>
    /// 　送信データ作成クラス
    /// </summary>
    class SendDataCreator
    {
        /// <summary>
        /// 送信データ作成
        /// </summary>
        /// <param name="startPortNum"> ポート番号開始地点 </param>
        /// <param name="portCount"> ポートカウント値 </param>
        /// <returns></returns>
        public static Dictionary<int, string> createSendData(int startPortNum, int portCount)
        {
            Logger.Info("createSendData. startPortNum:" + startPortNum + ", portCount:" + portCount);
            Dictionary<int, string> sendInfoList = new Dictionary<int, string>();

            // Ports are startPortNum plus the index, so 5000 with a count of 3 gives keys 5000,
            // 5001 and 5002; the keys never repeat, so Add cannot throw on duplicates.
            for (int index = 0; index < portCount; index++)
            {
                string hashData = CreateHashData();
                int portNum = startPortNum + index;
                sendInfoList.Add(portNum, hashData);
            }
            return sendInfoList;
        }

        /// <summary>
        /// 送信ハッシュ値作成
        /// </summary>
        /// <returns> 作成結果 </returns>
        private static string CreateHashData()
        {
            string guidStr = Guid.NewGuid().ToString("N");
            byte[] sendBytes = Encoding.UTF8.GetBytes(guidStr);
            byte[] hashByte;
            string[] sArray;

            // The parameterless HMACSHA256 uses a freshly generated random key, so the token
            // cannot be recomputed from the GUID alone.
            using (HMACSHA256 SHA = new HMACSHA256())
            {
                hashByte = SHA.ComputeHash(sendBytes);
                SHA.Clear();
            }

            // Lowercase two-digit hex per byte turns the 32-byte hash into 64 characters.
            sArray = Array.ConvertAll(hashByte, value => value.ToString("x2"));
            return string.Join("", sArray);
        }
    }
}
