/*
 * A second request client that talks to one service address with plain JSON bodies and no signing.
 * Requests run one at a time on background threads under oLock and go through NewHttpMessage.
 * Their replies reach either the caller's callback or processDataCallback, which forwards them to
 * the shared handler with the first and last arguments swapped.
 */
using System;
using System.Net;
using System.Threading;
using System.IO;
using System.Web;
using CommonUtility;
using CommonUtility.Extension;
using velranor.Manager;

namespace EDA_Frame.NewHttpClient
{
    /// <summary>
    /// A separate type from the class of the same name in the HttpClient namespace; only
    /// protocolKey and paramString are written here.
    /// </summary>
    public class HttpClientInfo
    {
        public string protocolVersion;
        public string paramString;
        public string protocolKey;
        public string tripleDesKey;
        public string speTripleDesKey;
    }

    public class NewHttpClient : Singleton<NewHttpClient>
    {
        object oLock = new object();
        string lastUrl = "";
        HttpClientInfo info = new HttpClientInfo();
        /// <summary>
        /// Read from the environment on every use, with a fixed fallback address. The fallback ends
        /// in a slash and the URL building adds none, so the variable needs one too.
        /// </summary>
        static string NewApiServiceAddress => Environment.GetEnvironmentVariable("EDA_NEW_API_ADDRESS") ?? "http://203.0.113.10:8001/";

        /// <summary>
        /// 初始化服务端连接信息
        /// </summary>
        public void InitHttpClientInfo(string strPid, string strMT, string strServiceVer, string strVer)
        {
           
        }

        /// <summary>
        /// classId account/ plus keyId InitSession gives the request path account/InitSession.
        /// </summary>
        public void InitSession(Action<string, string, int, string> dataCallback)
        {
            object paramObj = new { };
            SendPostHttp("account/", paramObj, "InitSession", dataCallback, 0);
        }

        /// <summary>
        /// 服务端请求，Get方式，异步提交
        /// </summary>
        /// <param name="_classId">请求方法名称</param>
        /// <param name="paramString">请求参数内容</param>
        /// <param name="keyId">回调所需确定请求唯一性的ID</param>
        /// <param name="encryType">请求参数加密方式</param>
        public void SendGetHttp(string _classId, string paramString, string keyId, Action<string, string, int, string> dataCallback, short encryType = 0)
        {
            Thread th = new Thread(new ThreadStart(() =>
            {
                lock (oLock)
                {
                    try
                    {
                        string url = NewApiServiceAddress;
                        // For example, classId list and paramString a=1 give the base address
                        // followed by list?a=1.
                        if (paramString != null)
                        {
                            url = string.Format("{0}{1}?{2}", url, _classId, paramString);
                        }
                        else
                        {
                            url = string.Format("{0}{1}", url, _classId);
                        }
                        APPDebug.Log("Url:" + url);
                        HttpWebRequest httpReq = WebRequest.Create(url) as HttpWebRequest;
                        httpReq.ServicePoint.Expect100Continue = false;
                        httpReq.ContentType = "application/octet-stream";
                        httpReq.Method = "GET";
                        httpReq.Timeout = 10000;
                        // NewHttpMessage adds no headers, so GET requests carry no identity or
                        // session data.
                        NewHttpMessage msgGet = new NewHttpMessage(httpReq, info, _classId, keyId);
                        msgGet.ReadMessage(httpReq, dataCallback ?? processDataCallback);
                    }
                    catch (Exception ex)
                    {
                        (dataCallback ?? processDataCallback)(_classId, ex.Message, 1, keyId);
                    }
                }
            }));
            th.IsBackground = true;
            th.Start();
        }



        /// <summary>
		/// 服务端请求，Post方式，异步提交
		/// </summary>
		/// <param name="_classId">请求方法名称</param>
		/// <param name="paramString">请求参数内容</param>
		/// <param name="keyId">回调所需确定请求唯一性的ID</param>
		/// <param name="encryType">请求参数加密方式</param>
        public void SendPostHttp(string _classId, object paramString, string keyId, Action<string, string, int, string> dataCallback, short encryType = 0)
        {
            Thread th = new Thread(new ThreadStart(() =>
            {
                lock (oLock)
                {
                    // The URL is the base, then _classId, then keyId, so keyId also serves as the
                    // last path segment.
                    lastUrl = NewApiServiceAddress;
                    lastUrl += _classId;
                    lastUrl += keyId;
                    try
                    {
                        string url = lastUrl;
                        
                        HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(url);
                        httpReq.ServicePoint.Expect100Continue = false;
                       
                        {
                            info.protocolKey = "YOUR_PROTOCOL_KEY";
                            if (url.ToLower().IndexOf("stat") > 0)
                            {
                                info.protocolKey = "YOUR_STAT_PROTOCOL_KEY";
                            }

                        }
                        // Only plain JSON is sent, because NewHttpMessage.PackData ignores
                        // encryType.
                        info.paramString = paramString.ToJson().Trim();
                        Console.WriteLine(info.paramString);
                        NewHttpMessage msgPost = new NewHttpMessage(httpReq, info, _classId, keyId);
                        byte[] postByte = msgPost.PackData(info.paramString, encryType);
                        httpReq.ContentType = "application/json";
                        httpReq.ContentLength = postByte.Length;
                        httpReq.Method = "POST";
                        httpReq.Timeout = 15000;

                        
                        using (Stream stream = httpReq.GetRequestStream())
                        {
                            stream.Write(postByte, 0, postByte.Length);
                            stream.Close();
                        }

                        // A null dataCallback falls back to processDataCallback.
                        msgPost.ReadMessage(httpReq, dataCallback ?? processDataCallback);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        // A failure whose keyId is InitSession goes to the supplied callback; any
                        // other failure goes to processDataCallback.
                        if (keyId == "InitSession")
                        {
                            dataCallback(_classId, ex.Message, 1, keyId);
                        }
                        else
                        {
                            processDataCallback(_classId, ex.Message, 1, keyId);
                        }
                    }
                }
            }));
            th.IsBackground = true;
            th.Start();
        }


        /// <summary>
        /// Swaps the first and last arguments, so the handler receives keyId first; for InitSession
        /// that is the method name, and actionId is the class path.
        /// </summary>
        public void processDataCallback(string actionId, string resultStr, int resultCode, string keyId)
        {

            IHandlerMgr.getInstance().SendHttpHandler(keyId, resultStr, resultCode, actionId);

        }
    }
}
