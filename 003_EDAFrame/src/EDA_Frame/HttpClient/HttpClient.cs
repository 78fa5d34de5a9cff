/*
 * Sends signed requests to a fixed set of service endpoints on background threads and routes their
 * replies through a retry and session-recovery loop. Callers first fill the shared HttpClientInfo
 * through InitHttpClientInfo. InitSession then obtains a session id and a public key, and SetKey
 * sends a fresh 3DES key encrypted with that key. Each SendHttp records its arguments in the last*
 * fields under oLock, signs the JSON body, packs it with HttpMessage and hands the reply to
 * processDataCallback. A failed reply is resent from the save* copy up to four times, after which
 * a new session is started and, once it succeeds, NeedRelogin is passed to the handler.
 */
using System;
using System.Threading;
using System.Net;
using System.Collections.Generic;
using System.IO;
using System.Web;
using CommonUtility;
using CommonUtility.Extension;
using velranor.Manager;

namespace EDA_Frame.HttpClient
{
    /// <summary>
    /// Proxy settings copied into the client by setHttpProxy. proxyIP and port are joined as
    /// ip:port and passed to new Uri, so together they must form an absolute URI.
    /// </summary>
    public class HttpProxy
    {
        public bool startProxy = false;
        public string proxyIP = string.Empty;
        public string port = string.Empty;
        public string userName = string.Empty;
        public string password = string.Empty;
        public string region = string.Empty;
    }

    /// <summary>
    /// State shared by every request of HttpClient. Identity fields go into the headers and the
    /// sign string. sessionId, Modulus, Exponent, TerminalId and ForceVerifyId are filled from the
    /// InitSession reply. The 3DES keys are read by ServiceBytesPwdHelper when packing and
    /// unpacking bodies.
    /// </summary>
    public class HttpClientInfo
    {
        public string pid;
        public string mt;
        public string divideVersion;
        public string cpu;
        public string bios;
        public string sessionId;
        public string protocolVersion;
        public string paramString;
        public string protocolKey;
        public string sign;
        public string tripleDesKey;
        public string speTripleDesKey;
        public string OrderSerial;
        public string OrderSign;
        public string Modulus;
        public string Exponent;
        public string TerminalId;
        public string ForceVerifyId;

    }

    public class HttpClient:Singleton<HttpClient>
	{
        HttpProxy proxy = new HttpProxy();
        HttpClientInfo info = new HttpClientInfo();
        /// <summary>
        /// Consecutive-failure counter. It is static and shared by the InitSession path and the
        /// ordinary request path, and it is reset to 0 on success and after it passes 3.
        /// </summary>
        static int initCount =0;
        /// <summary>
        /// Set to 1 when repeated failures force a new session. While it is non-zero, a successful
        /// InitSession also passes NeedRelogin to the handler, and the next successful ordinary
        /// reply clears it.
        /// </summary>
        int reloginFlag = 0;

        /// <summary>
        /// Arguments of the request that currently holds oLock. processDataCallback runs inside the
        /// same lock, because ReadMessage is called under it, so in the request path these describe
        /// the request whose reply is being handled.
        /// </summary>
        HttpServiceUrlEnum lastUrl = HttpServiceUrlEnum.apiaccount;
        string lastActionId = "";
        object lastObject = new object();
        string lastKeyId = "";
        short lastEncryType = 0;
        /// <summary>
        /// Copy of the last* values taken when a reply fails; RetrySend resends from here.
        /// </summary>
        HttpServiceUrlEnum saveUrl= HttpServiceUrlEnum.apiaccount;
        string saveActionId = "";
        object saveObject = new object();
        string saveKeyId = "";
        short saveEncryType = 0;
        public void SetSession(string sessionId)
        {
            info.sessionId = sessionId;
        }

        public string SessionId
        {
            get { return info.sessionId; }
        }

        /// <summary>
        /// 初始化服务端连接信息
        /// </summary>
        public void InitHttpClientInfo(string strPid, string strMT,string strServiceVer, string strVer)
        {
            // Trimmed values feed both the request headers and the MD5 sign string. This must run
            // before any send, because the message constructor reads these fields into headers.
            info.pid = strPid.Trim();
            info.mt = strMT.Trim();
            info.divideVersion =strVer.Trim();
            info.protocolVersion = strServiceVer.Trim();
            info.cpu = MachineInfo.cpuId().Trim();
            info.bios = MachineInfo.biosId().Trim();
            // With sessionId and TerminalId cleared, requests go out with empty session headers
            // until InitSession fills them.
            info.sessionId = string.Empty;
            info.TerminalId = string.Empty;
            info.speTripleDesKey = "YOUR_TRIPLE_DES_KEY";
        }

        /// <summary>
        /// 设置服务代理信息
        /// </summary>
        /// <param name="http"></param>
        public void setHttpProxy(HttpProxy http)
        {
            // Fields are copied one by one, so later edits to the passed object do not reach the
            // client.
            proxy.startProxy = http.startProxy;
            proxy.proxyIP = http.proxyIP;
            proxy.port = http.port;
            proxy.userName = http.userName;
            proxy.password = http.password;
            proxy.region = http.region;
        }

        /// <summary>
        /// Base address for each service, indexed by the integer value of HttpServiceUrlEnum, so
        /// the entries must stay in the enum's order.
        /// </summary>
        public string[] usrList = 
        {
        "http://api.service.example/base/", 
        "http://api.service.example/account/", 
        "http://stat.service.example/stat/", 
        "http://api.service.example/contacts/", 
        "http://api.service.example/pcb/", 
        "http://api.service.example/boom/",
        "http://api.service.example/common/",
        "http://api.service.example/market/",
        "http://api.service.example/company/",
        "http://api.service.example/component/",
        "http://api.service.example/vips",
        "http://api.service.example/itemreview/",
        "http://api.service.example/librarymodule/",
        "http://api.service.example/layout/"
        };
        /// <summary>
        /// Serialises the request threads of this client: each send holds this lock for both the
        /// request and the reply handling, so at most one locked exchange is in flight. The order
        /// in which threads take the lock is not guaranteed to match call order.
        /// </summary>
        object oLock = new object();

   
        /// <summary>
		/// 服务端请求，Get方式，异步提交
		/// </summary>
		/// <param name="_actionId">请求方法名称</param>
		/// <param name="paramString">请求参数内容</param>
		/// <param name="keyId">回调所需确定请求唯一性的ID</param>
		/// <param name="encryType">请求参数加密方式</param>
		public void SendGetHttp(HttpServiceUrlEnum urlEnum,string _actionId, string paramString, string keyId, Action<string, string, int, string> dataCallback, short encryType = 0)
		{
			// The request runs on a new background thread, so this method returns at once and the
			// result arrives only through dataCallback, on that thread.
			Thread th = new Thread(new ThreadStart(() =>
            {
                lock (oLock)
                {
                    try
                    {
                        string url = usrList[(int)urlEnum];
                        // An entry without a trailing slash, such as the vips one, gets one before
                        // the action id is appended.
                        if (!url.EndsWith("/"))
                            url += "/";
                        if (paramString != null)
                        {
                            // paramString is appended after ? as given, with no encoding here; for
                            // example, action GetList with a=1 gives the base followed by
                            // GetList?a=1.
                            url = string.Format("{0}{1}?{2}", url, _actionId, paramString);
                        }
                        else
                        {
                            url = string.Format("{0}{1}", url, _actionId);
                        }
                        APPDebug.Log("Url:"+url);
                        HttpWebRequest httpReq = WebRequest.Create(url) as HttpWebRequest;
                        httpReq.ServicePoint.Expect100Continue = false;
                        httpReq.ContentType = "application/octet-stream";
                        httpReq.Method = "GET";
                        httpReq.Timeout = 10000;
                        if (proxy.startProxy)
                        {
                            httpReq.Credentials = CredentialCache.DefaultCredentials;
                            WebProxy webProxy = new WebProxy();
                            string ip = proxy.proxyIP;
                            if (proxy.port.Length > 0)
                            {
                                ip = ip + ":" + proxy.port;
                            }
                            webProxy.Address = new Uri(ip);
                            webProxy.Credentials = new NetworkCredential(proxy.userName, proxy.password);
                            httpReq.Proxy = webProxy;
                        }

                        // GET requests do not recompute info.sign, so the Sign header carries
                        // whatever value the latest POST left there.
                        HttpMessage msgGet = new HttpMessage(httpReq, info, _actionId, keyId);
                        msgGet.ReadMessage(httpReq, dataCallback);
                    }
                    catch (Exception ex)
                    {
                        // A failure such as a timeout, a bad proxy URI or a non-success HTTP
                        // status is reported with result code 1, and the exception message is
                        // passed as the result string.
                        dataCallback(_actionId, ex.Message, 1, keyId);
                    }
                }
			})); 
			th.IsBackground = true;
			th.Start();
		}


        /// <summary>
        /// Plain synchronous GET with no session headers or signing. The caller owns the returned
        /// stream and must close it to release the response.
        /// </summary>
        public Stream SendGetHttp(string url)
        {
            WebRequest request = WebRequest.Create(url);
            if (proxy.startProxy)
            {
                request.Credentials = CredentialCache.DefaultCredentials;
                WebProxy webProxy = new WebProxy();
                string ip = proxy.proxyIP;
                if (proxy.port.Length > 0)
                {
                    ip = ip + ":" + proxy.port;
                }
                webProxy.Address = new Uri(ip);
                webProxy.Credentials = new NetworkCredential(proxy.userName, proxy.password);
                request.Proxy = webProxy;
            }
            WebResponse response = request.GetResponse();
            return response.GetResponseStream();
        }


        /// <summary>
		/// 服务端请求，Get方式，异步提交
		/// </summary>
		/// <param name="_actionId">请求方法名称</param>
		/// <param name="paramString">请求参数内容</param>
		/// <param name="keyId">回调所需确定请求唯一性的ID</param>
		/// <param name="encryType">请求参数加密方式</param>
		public void SendGetHttp(HttpServiceUrlEnum urlEnum,string _actionId, string paramString, string keyId, short encryType = 0)
        {
            // Sends the reply straight to the shared handler, which bypasses processDataCallback
            // and its retry logic.
            SendGetHttp(urlEnum, _actionId, paramString, keyId, IHandlerMgr.getInstance().SendHttpHandler, encryType);
        }
		
		/// <summary>
		/// 服务端请求，Post方式，异步提交
		/// </summary>
		/// <param name="_actionId">请求方法名称</param>
		/// <param name="paramString">请求参数内容</param>
		/// <param name="keyId">回调所需确定请求唯一性的ID</param>
		/// <param name="encryType">请求参数加密方式</param>
		public void SendHttp(HttpServiceUrlEnum urlEnum,string _actionId, object paramString, string keyId, Action<string, string, int, string> dataCallback, short encryType = 0)
		{
            if (info == null)
                return;
			Thread th = new Thread(new ThreadStart(() =>
            {
                lock (oLock)
                {
                    // Recorded before the try, so a failure during packing or sending can still be
                    // retried by processDataCallback.
                    lastUrl = urlEnum;
                    lastActionId = _actionId;
                    lastObject = paramString;
                    lastKeyId = keyId;
                    lastEncryType = encryType;
                    try
                    {
                        string url = usrList[(int)urlEnum];
                        if (!url.EndsWith("/"))
                            url += "/";
                        url += _actionId;
                        HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(url);
                        httpReq.ServicePoint.Expect100Continue = false;
                        {
                            // The protocol key depends on the URL: any URL that contains stat
                            // after its first character uses the stat key.
                            info.protocolKey = "YOUR_PROTOCOL_KEY";
                            if (url.ToLower().IndexOf("stat") > 0)
                            {
                                info.protocolKey = "YOUR_STAT_PROTOCOL_KEY";
                            }
                            
                        }

                        // The JSON body is kept in info because it feeds both the sign string
                        // below and the packed body.
                        info.paramString = paramString.ToJson().Trim();

                        // The sign input is a plain concatenation of these fields in this fixed
                        // order, with no separators.
                        string str = info.pid + info.mt + info.divideVersion + info.cpu + info.bios + info.sessionId + info.protocolVersion + info.paramString + info.protocolKey;

                        // This must be set before HttpMessage is built, because its constructor
                        // copies info.sign into the Sign header.
                        info.sign = str.HashToMD5Hex();

                        HttpMessage msgPost = new HttpMessage(httpReq, info, _actionId, keyId);
                        // If Encry does not list the encryType, it returns null. The ContentLength
                        // line then throws, and the request ends in the catch with code 1.
                        byte[] postByte = msgPost.PackData(info.paramString, encryType);
                        httpReq.ContentType = "application/octet-stream";
                        httpReq.ContentLength = postByte.Length;
                        httpReq.Method = "POST";
                        httpReq.Timeout = 15000;
                        if (proxy.startProxy)
                        {
                            httpReq.Credentials = CredentialCache.DefaultCredentials;
                            WebProxy webProxy = new WebProxy();
                            string ip = proxy.proxyIP;
                            if (proxy.port.Length > 0)
                            {
                                ip = ip + ":" + proxy.port;
                            }
                            webProxy.Address = new Uri(ip);
                            webProxy.Credentials = new NetworkCredential(proxy.userName, proxy.password);
                            httpReq.Proxy = webProxy;
                        }
                        using (Stream stream = httpReq.GetRequestStream())
                        {
                            stream.Write(postByte, 0, postByte.Length);
                            stream.Close();
                        }

                        // The reply always goes to processDataCallback; the supplied dataCallback
                        // is used only when an InitSession request throws.
                        msgPost.ReadMessage(httpReq, processDataCallback);
                    }
                    catch (Exception ex)
                    {
                        if (_actionId == "InitSession")
                        {
                            dataCallback(_actionId, ex.Message, 1, keyId);
                        }
                        else
                        {
                            processDataCallback(_actionId, ex.Message, 1, keyId);
                        }
                    }
                }
			})); 
			th.IsBackground = true;
			th.Start();
        }
        /// <summary>
		/// 服务端请求，Post方式，异步提交
		/// </summary>
		/// <param name="_actionId">请求方法名称</param>
		/// <param name="paramString">请求参数内容</param>
		/// <param name="keyId">回调所需确定请求唯一性的ID</param>
		/// <param name="encryType">请求参数加密方式</param>
		public void SendHttp(HttpServiceUrlEnum urlEnum, string _actionId, object paramString, string keyId, short encryType = 0)
        {
            SendHttp(urlEnum, _actionId, paramString, keyId, processDataCallback, encryType);
        }

        /// <summary>
        /// Starts a session with an empty JSON object; the reply is handled by the InitSession
        /// branch of processDataCallback.
        /// </summary>
        public void InitSession()
        {
            object paramObj = new { };
            SendHttp(HttpServiceUrlEnum.apiaccount, "InitSession", paramObj, "", 0);
        }

        public void InitSession(Action<string, string, int, string>dataCallback)
        {
            object paramObj = new { };
            SendHttp(HttpServiceUrlEnum.apiaccount, "InitSession", paramObj, "", dataCallback,0);
        }

        public void SetKey()
        {
            // The new key is stored before sending, so replies of type 6 or 3 after this point
            // decrypt with it.
            info.tripleDesKey = ServiceBytesPwdHelper.Generate3DesKey();
            object paramObj = new { Key = info.tripleDesKey };
            // Type 4 RSA-encrypts the key with the Modulus and Exponent from the InitSession
            // reply, so a session must already exist.
            SendHttp(HttpServiceUrlEnum.apiaccount, "SetKey", paramObj, "", 4);
        }

        public void SetKey(string key)
        {
            info.tripleDesKey = key;
        }

        /// <summary>
        /// Resends the request saved by the last failure. It goes back through SendHttp, so it can
        /// fail and count again.
        /// </summary>
        public void RetrySend()
        {
            SendHttp(saveUrl, saveActionId, saveObject, saveKeyId, saveEncryType);
        }

        /// <summary>
        /// Handles each SendHttp reply on the request thread while oLock is held. Any request sent
        /// from here starts a new thread, and that thread waits until the current lock holder
        /// finishes.
        /// </summary>
        public void processDataCallback(string actionId, string resultStr, int resultCode, string keyId)
        {
            
            if (actionId == "InitSession")
            {
                if (resultCode == 0)
                {
                    initCount = 0;
                    // Only keys present in the reply are copied; absent keys leave the old values
                    // in info.
                    var dict = resultStr.ToJsonObject<Dictionary<string, object>>();
                    foreach (var k in dict.Keys)
                    {

                        if (k == "SessionId")
                        {
                            info.sessionId = dict["SessionId"].ToString().Trim();
                        }
                        else if (k == "Modulus")
                        {
                            info.Modulus = dict["Modulus"].ToString().Trim();
                        }
                        else if (k == "Exponent")
                        {
                            info.Exponent = dict["Exponent"].ToString().Trim();
                        }
                        else if (k == "TerminalId")
                        {
                            info.TerminalId = dict["TerminalId"].ToString();
                        }
                        else if (k == "ForceVerifyId")
                        {
                            info.ForceVerifyId = dict["ForceVerifyId"].ToString();

                        }

                    }
                    // A new 3DES key is sent after every successful InitSession.
                    SetKey();
                        // reloginFlag is checked before the SetKey reply arrives, because the
                        // SetKey thread cannot take oLock until this call returns.
                        if (reloginFlag != 0)
                        {
                            IHandlerMgr.getInstance().SendHttpHandler("NeedRelogin", resultStr, resultCode, keyId);
                        }
                }
                else
                {
                    // The post-increment compares the old value. Failures with initCount 0 to 3
                    // retry InitSession; the fifth consecutive failure resets the count and sends
                    // nothing further.
                    if (initCount++ > 3)
                    {
                        initCount = 0;
                    }
                    else
                        InitSession();
                }

            }
            else
            {
                
                
                // Only code 1 is retried. Any other code counts as a final answer and goes to the
                // handler.
                if (resultCode == 1)
                {
                    saveUrl = lastUrl;
                    saveEncryType = lastEncryType;
                    saveActionId = lastActionId;
                    saveKeyId = lastKeyId;
                    saveObject = lastObject;
                    // Trace from initCount 0: failures one to four retry the same request. The
                    // fifth failure resets the count, sets reloginFlag and starts a new session
                    // instead.
                    if (initCount++ > 3)
                    {
                        initCount = 0;
                        reloginFlag = 1;
                        InitSession();
                        return;
                    }
                    RetrySend();
                }
                else
                {
                    // A reply that is not a failure ends the failure run and clears any pending
                    // relogin.
                    initCount = 0;
                    reloginFlag = 0;
                    IHandlerMgr.getInstance().SendHttpHandler(actionId, resultStr, resultCode, keyId);
                }
                
        }   
        }
    }
}
