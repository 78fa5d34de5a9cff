using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Windows.Forms;
using CommonUtility;
using CommonUtility.Extension;
using velranor.Manager;

namespace EDA_Frame.NewHttpClient
{
    public class NewHttpMessage
    {
        private HttpClientInfo httpInfo;

        private string actionId;
        private string keyId;

        public NewHttpMessage(HttpWebRequest req, HttpClientInfo info, string _actionId, string _keyId)
        {
            if (info == null)
                return;
            actionId = _actionId;
            keyId = _keyId;
            httpInfo = info;
        }

        public byte[] PackData(string paramString, short encryType = 0)
        {
            return ServiceBytesPwdHelper.Encry(paramString, encryType,httpInfo);
        }

        public void ReadMessage(HttpWebRequest req, Action<string, string, int, string> processDataCallback)
        {
            StringBuilder logSb = new StringBuilder();
            HttpWebResponse res = null;
            Stream resStream = null;
            MemoryStream ms = null;
            try
            {
                logSb.AppendFormat("请求时间:{0:yyyy-MM-dd HH:mm:ss.fff}{1}", DateTime.Now, Environment.NewLine);
                res = (HttpWebResponse)req.GetResponse();
                resStream = res.GetResponseStream();
                int resultCode = res.Headers.Get("ResultCode").ToInt32(0);
                int encryType = res.Headers.Get("BodyEncryType").ToInt32(0);

                logSb.AppendFormat("请求结束时间:{0:yyyy-MM-dd HH:mm:ss.fff}{1}", DateTime.Now, Environment.NewLine);
                logSb.AppendFormat("PackageResultCode={0}{1}", resultCode, Environment.NewLine);
                logSb.AppendFormat("ResultMessage={0}{1}", HttpUtility.UrlDecode(res.Headers.Get("ResultMessage")), Environment.NewLine);
                logSb.AppendFormat("BodyEncryptType={0}{1}", encryType, Environment.NewLine);

                ms = new MemoryStream();
                byte[] read = new byte[255];
                int size = resStream.Read(read, 0, read.Length);
                while (size > 0)
                {
                    ms.Write(read, 0, size);
                    size = resStream.Read(read, 0, read.Length);
                }
                read = ms.ToArray();

                string resString = string.Empty;
                if (resultCode == 0 && read != null && read.Length > 0)
                {
                    resString = ServiceBytesPwdHelper.Decrypt(read, (short)encryType,httpInfo);

                    logSb.AppendFormat("请求返回值={1}{0}{1}", resString, Environment.NewLine);
                }
                processDataCallback.Invoke(actionId, resString, resultCode,keyId);
            }
            catch (Exception ex)
            {

                DebugLog.getInstance().addLog(LOG_MODULE.DEFAULT, LOG_LEVEL.ERROR, ex.Message);
                throw ex;
            }
            finally
            {
                if (ms != null) ms.Close();
                if (resStream != null) resStream.Close();
                if (res != null) res.Close();
            }
        }
    }
}
