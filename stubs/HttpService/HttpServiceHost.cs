// Stand-in for the service behind EDAFrame's HttpClient (usrList) and NewHttpClient, which cannot be
// had here. Listens on http://127.0.0.1:<port>/ and does the protocol's work:
// - POST .../InitSession: a new session with its own RSA key pair; replies SessionId, Modulus,
//   Exponent (Base64 of the big-endian bytes) and TerminalId.
// - POST .../SetKey: the body is RSA-encrypted (PKCS#1 v1.5) with the session's key; keeps the 3DES
//   key it carries.
// - any other POST: checks the Sign header against the body decoded as 0 plain, 1 gzip, 6 3DES with
//   the session key or 3 gzip of 3DES, and replies the request JSON encoded the same way.
// - GET: replies the query as JSON, 3DES-encoded (6) when the session has a key, else plain.
// - POST application/json (NewHttpClient): replies the same JSON.
// A request it cannot decode or verify, or of an unknown session, gets ResultCode 1.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using CommonUtility;
using CommonUtility.Extension;

namespace HttpService
{
    public class HttpServiceHost : IDisposable
    {
        // The protocol keys HttpClient signs with.
        const string ProtocolKey = "YOUR_PROTOCOL_KEY";
        const string StatProtocolKey = "YOUR_STAT_PROTOCOL_KEY";

        class Session
        {
            public RSACryptoServiceProvider Rsa;
            public string Key;
        }

        readonly HttpListener listener = new HttpListener();
        readonly ConcurrentDictionary<string, Session> sessions = new ConcurrentDictionary<string, Session>();

        public HttpServiceHost(int port)
        {
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            Thread th = new Thread(Listen);
            th.IsBackground = true;
            th.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest req = context.Request;
            string action = req.Url.Segments.Last();
            int resultCode = 0;
            short bodyType = 0;
            string message = "OK";
            byte[] reply = new byte[0];
            try
            {
                MemoryStream ms = new MemoryStream();
                req.InputStream.CopyTo(ms);
                byte[] body = ms.ToArray();
                Session session;
                sessions.TryGetValue(HttpUtility.UrlDecode(req.Headers["SessionId"] ?? ""), out session);
                if (req.HttpMethod == "GET")
                {
                    var query = HttpUtility.ParseQueryString(req.Url.Query);
                    string json = query.AllKeys.Where(k => k != null).ToDictionary(k => k, k => query[k]).ToJson();
                    bodyType = (short)(session != null && session.Key != null ? 6 : 0);
                    reply = Encode(Encoding.UTF8.GetBytes(json), bodyType, session);
                }
                else if ((req.ContentType ?? "").StartsWith("application/json"))
                {
                    reply = body;
                }
                else if (action == "InitSession")
                {
                    reply = Encoding.UTF8.GetBytes(NewSession(req).ToJson());
                }
                else
                {
                    if (session == null)
                        throw new InvalidDataException("unknown session");
                    string json = Verify(req, body, session, action == "SetKey" ? new short[] { 4 } : new short[] { 0, 1, 6, 3 }, out bodyType);
                    if (action == "SetKey")
                    {
                        session.Key = json.ToJsonObject<Dictionary<string, string>>()["Key"];
                        bodyType = 0;
                    }
                    else
                    {
                        reply = Encode(Encoding.UTF8.GetBytes(json), bodyType, session);
                    }
                }
            }
            catch (Exception ex)
            {
                resultCode = 1;
                bodyType = 0;
                message = ex.Message;
                reply = new byte[0];
            }
            HttpListenerResponse res = context.Response;
            res.Headers.Add("ResultCode", resultCode.ToString());
            res.Headers.Add("ResultMessage", HttpUtility.UrlEncode(message));
            res.Headers.Add("BodyEncryptType", bodyType.ToString());
            res.ContentLength64 = reply.Length;
            res.OutputStream.Write(reply, 0, reply.Length);
            res.Close();
        }

        object NewSession(HttpListenerRequest req)
        {
            Session session = new Session { Rsa = new RSACryptoServiceProvider(1024) };
            string sessionId = Guid.NewGuid().ToString("N");
            sessions[sessionId] = session;
            RSAParameters parameters = session.Rsa.ExportParameters(false);
            return new
            {
                SessionId = sessionId,
                Modulus = Convert.ToBase64String(parameters.Modulus),
                Exponent = Convert.ToBase64String(parameters.Exponent),
                TerminalId = (req.Headers["PID"] + req.Headers["CPU"] + req.Headers["BIOS"]).HashToMD5Hex()
            };
        }

        /// <summary>
        /// The body's JSON under the first of the given encryTypes whose decoding matches the Sign
        /// header, as HttpClient computes it; the protocol key is the stat one when the URL names stat.
        /// </summary>
        static string Verify(HttpListenerRequest req, byte[] body, Session session, short[] types, out short bodyType)
        {
            string protocolKey = req.Url.ToString().ToLower().IndexOf("stat") > 0 ? StatProtocolKey : ProtocolKey;
            string head = req.Headers["PID"] + req.Headers["MT"];
            foreach (string name in new[] { "DivideVersion", "CPU", "BIOS", "SessionId", "ProtocolVersion" })
            {
                head += HttpUtility.UrlDecode(req.Headers[name]);
            }
            foreach (short type in types)
            {
                string json;
                try
                {
                    json = Encoding.UTF8.GetString(Decode(body, type, session));
                }
                catch (Exception)
                {
                    continue;
                }
                if ((head + json + protocolKey).HashToMD5Hex() == req.Headers["Sign"])
                {
                    bodyType = type;
                    return json;
                }
            }
            throw new InvalidDataException("body cannot be decoded or its Sign does not match");
        }

        static byte[] Decode(byte[] data, short type, Session session)
        {
            if (type == 4)
                return session.Rsa.Decrypt(data, false);
            if (type == 1 || type == 3)
                data = GZipUtility.DeCompress(data);
            if (type == 6 || type == 3)
                data = CryptographyUtility.TripleDesDecrypt(session.Key, null, data, Encoding.UTF8);
            return data;
        }

        static byte[] Encode(byte[] data, short type, Session session)
        {
            if (type == 6 || type == 3)
                data = CryptographyUtility.TripleDesEncrypt(session.Key, null, data, Encoding.UTF8, CipherMode.ECB);
            if (type == 1 || type == 3)
                data = GZipUtility.Compress(data);
            return data;
        }
    }
}
