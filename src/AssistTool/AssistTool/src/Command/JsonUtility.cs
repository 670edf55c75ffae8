/*
 * Defines the JSON shapes sent to and received from the check server, and converts between them
 * and strings with Newtonsoft.Json. CreateJsonTextRequestData fills the request from the
 * ConfigurationInfo host name and certificate strings plus one port/data entry per dictionary
 * pair. DeserializeJsonResponseData maps the reply's message and per-port status list. Both catch
 * serializer exceptions and log them: the request builder returns the empty string on failure and
 * the parser returns null, so callers must check for those.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AssistTool.src.Command
{
    ////JSON変換用クラス
    ////{
    ////    "hostname":...,
    ////    "cert": ...., //pemファイルから読み取る
    ////    "signature": ..., //BASE64でエンコードされた証明書署名用
    ////    "data":[
    ////        {"port":xxxx,"data":"xxxxx"},
    ////        {"port":xxxx,"data":"xxxxx"}
    ////              //ここは可変数
    ////    ]
    ////}


    [JsonObject("Request")]
    public class JsonRequestBodyData
    {
        /// <summary>
        /// Each JsonProperty name sets the JSON key, so renaming a C# property does not change the
        /// wire format.
        /// </summary>
        [JsonProperty("hostname")]
        public string hostname { get; set; }
        //サーバホストはURLから取得するが、127.0.0.1の時もあるので、データからとることにした。

        [JsonProperty("cert")]
        public string cert { get; set; }
        //対象：クライアント証明書

        [JsonProperty("signature")]
        public string signature { get; set; }
        //対象：クライアント証明書署名

        [JsonProperty("data")]
        public List<SendData> data { get; set; }
        //対象：ポートごとの送信データ
    }


    public class SendData
    {
        [JsonProperty("port")]
       public int port { get; set; }

        [JsonProperty("data")]
        public string data { get; set; }
    }



    [JsonObject("Response")]
    public class JsonResponseBodyData
    {
        //正常完了時(status200)の場合
        //{
        //"message":"OK",
        // "results":[
        //{"port":17430, "status":"OK"},
        //{"port":17431, "status":"OK"}
        //]
        //}
        [JsonProperty("message")]
        public string message { get; set; }
        
        [JsonProperty("results")]
        public List<ResultData> results { get; set; }
    }


    public  class ResultData
    {
        [JsonProperty("port")]
        public int port{ get; set; }

        [JsonProperty("status")]
        public string status{ get; set; }
    }


    //jsonとのやりとりを行う。


    public  class JsonUtility
    {

        //送信用にデータを作る。
        /// <summary>
        /// Jsonへの変換関数
        /// 送信データ用
        /// </summary>
        /// <param name="info">サーバ名・クライアント証明書・クライアント署名</param>
        /// <param name="sendInfoList">送信データを入れたリスト</param>
        /// <returns>Serializeされた文字列</returns>
        public static string CreateJsonTextRequestData(ConfigurationInfo info, Dictionary<int, string> sendInfoList)
        {
            string jsonText = "";

            JsonRequestBodyData data = new JsonRequestBodyData();
            data.hostname = info.HostName;
            // These reads sit outside the try block, so HttpSetting and its Certificate must be
            // set before this is called; otherwise the exception reaches the caller.
            data.cert = info.HttpSetting.Certificate.PEMString;
            data.signature = info.HttpSetting.Certificate.SignString;


            data.data = new List<SendData>();


            // One SendData per dictionary pair, in the dictionary's enumeration order; an empty
            // dictionary yields an empty "data" array, not a missing one.
            foreach (KeyValuePair<int, string> pair in sendInfoList)
            {
                data.data.Add(new SendData { port = pair.Key, data = pair.Value });
            }


            //JSONデータに変換する
            try
            {
                // A serialization failure is logged and turned into "", so an empty return means
                // the request could not be built.
                jsonText = JsonConvert.SerializeObject(data);
            }
            catch (Exception e)
            {
                Common.Logger.Error("JsonText create Exception." + e.Message);
                jsonText = "";
            }

            return jsonText;
        }


        /// <summary>
        /// Jsonのデシリアライズ
        /// レスポンスデータ用
        /// </summary>
        public static JsonResponseBodyData DeserializeJsonResponseData(string jsonText)
        {
            JsonResponseBodyData response = null;

            try
            {
                // Any parse exception is logged and leaves response as null; callers must
                // null-check before reading message or results.
                response = JsonConvert.DeserializeObject< JsonResponseBodyData > (jsonText);
            }
            catch (Exception e)
            {
                Common.Logger.Error("JsonResponseBodyData create Exception." + e.Message);
            }

            return response;
        }

    }
}
