/*
 * Carries one NewHttpClient request and reads its reply as plain UTF-8 text. Unlike HttpMessage,
 * it adds no headers, ignores the encryption type when packing and decodes nothing. The callback
 * therefore gets the raw body together with whatever ResultCode header the server sent.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using CommonUtility.Extension;
using CommonUtility;

namespace EDA_Frame.NewHttpClient
{
    public class NewHttpMessage
    {
        private HttpClientInfo httpInfo;
        private string actionId;
        private string keyId;

        /// <summary>
        /// The request object is not used; only the info and the ids are stored for the reply
        /// callback.
        /// </summary>
        public NewHttpMessage(HttpWebRequest req, HttpClientInfo info, string _actionId,string _keyId)
        {
            if (info == null)
            {
                return;
            }
            httpInfo = info;
            actionId = _actionId;
            keyId = _keyId;
        }

        /// <summary>
        /// 打包数据
        /// </summary>
        public byte[] PackData(string paramString, short encryType = 0)
        {
            return Encoding.UTF8.GetBytes(paramString);
        }

        /// <summary>
        /// 接收数据
        /// </summary>
        public void ReadMessage(HttpWebRequest req, Action<string, string, int,string> processDataCallback)
        {
            var log = new StringBuilder();

            HttpWebResponse response = null;
            Stream resStream = null;
            MemoryStream writeMemory = null;
            try
            {
                log.AppendFormat("请求时间:{0:yyyy-MM-dd HH:mm:ss.fff}{1}", DateTime.Now, Environment.NewLine);
                response = (HttpWebResponse)req.GetResponse();

                resStream = response.GetResponseStream();

                // ToInt32 is called here without a default, unlike in HttpMessage.
                var resultCode = response.Headers.Get("ResultCode").ToInt32();//错误码


                var bodyEncryptType = response.Headers.Get("BodyEncryptType").ToInt32();
                log.AppendFormat("请求结束时间:{0:yyyy-MM-dd HH:mm:ss.fff}{1}", DateTime.Now, Environment.NewLine);
                log.AppendFormat("PackageResultCode={0}{1}", resultCode, Environment.NewLine);
                log.AppendFormat("ResultMessage={0}{1}", HttpUtility.UrlDecode(response.Headers.Get("ResultMessage")), Environment.NewLine);
                log.AppendFormat("BodyEncryptType={0}{1}", bodyEncryptType, Environment.NewLine);

                writeMemory = new MemoryStream();
                var data = new byte[255];
                //---接收请求返回内容
                int readCount = resStream.Read(data, 0, data.Length);

                while (readCount > 0)
                {
                    writeMemory.Write(data, 0, readCount);

                    readCount = resStream.Read(data, 0, data.Length);
                }
                data = writeMemory.ToArray();

                // The full body is passed on for every result code, whereas HttpMessage passes it
                // only for code 0. BodyEncryptType is read but not applied.
                var responseString = Encoding.UTF8.GetString(data);
                Console.WriteLine(responseString);
                // The handler runs inside the try, so the streams are closed by finally even when it
                // throws.
                processDataCallback(actionId, responseString, resultCode,keyId);


            }
            finally
            {
                //关闭流
                if (writeMemory != null) writeMemory.Close();
                if (resStream != null) resStream.Close();
                if (response != null) response.Close();

            }

        }




    }
}
