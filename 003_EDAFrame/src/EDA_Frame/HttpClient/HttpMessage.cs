/*
 * Builds the wire form of HttpClient requests and reads their replies. HttpMessage copies
 * identity, session and sign fields from the shared HttpClientInfo into headers and packs the JSON
 * body through ServiceBytesPwdHelper.Encry. After the request is sent, it reads the ResultCode and
 * BodyEncryptType headers, decodes the body with Decrypt and calls back. ServiceBytesPwdHelper
 * maps a numeric encryption type to plain, gzip, 3DES, 3DES with gzip or RSA, and it also
 * generates the 3DES session key.
 */
using CommonUtility.Extension;
using System;
using System.Text;
using System.Net;
using System.IO;
using CommonUtility;
using System.Web;
using System.Security.Cryptography;

namespace EDA_Frame.HttpClient
{
    public class HttpMessage
    {
        /// <summary>
        /// Held by reference, so key changes that HttpClient makes after this message is built are
        /// seen by PackData and Decrypt.
        /// </summary>
        private HttpClientInfo httpInfo;

        private string actionId;
        private string keyId;

        /// <summary>
        /// Headers are added here, so every field they read, especially sign, must be final before
        /// construction. A null info leaves the request without these headers.
        /// </summary>
        public HttpMessage(HttpWebRequest req, HttpClientInfo info, string _actionId, string _keyId)
        {
            if (info == null)
                return;
            actionId = _actionId;
            keyId = _keyId;
            httpInfo = info;
            req.Headers.Add("PID", info.pid);
            req.Headers.Add("MT", info.mt);
            req.Headers.Add("DivideVersion", info.divideVersion.HeaderEscape());
            req.Headers.Add("BIOS", info.bios.HeaderEscape());
            req.Headers.Add("CPU", info.cpu.HeaderEscape());
            req.Headers.Add("SessionId", info.sessionId.HeaderEscape());
            req.Headers.Add("ProtocolVersion", info.protocolVersion.HeaderEscape());
            // TerminalId and Sign are added without HeaderEscape, unlike the machine and session
            // fields.
            req.Headers.Add("TerminalId", info.TerminalId);
            req.Headers.Add("Sign", info.sign);
        }

        public byte[] PackData(string paramString, short encryType = 0)
        {
            return ServiceBytesPwdHelper.Encry(paramString, encryType,httpInfo);
        }

        /// <summary>
        /// Runs synchronously on the caller's thread. GetResponse throws on a timeout or a
        /// non-success status; that skips the callback and leaves the caller's catch to report the
        /// error.
        /// </summary>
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
                // Both codes come from response headers, with 0 passed to ToInt32 as the default.
                int resultCode = res.Headers.Get("ResultCode").ToInt32(0);
                int encryType = res.Headers.Get("BodyEncryptType").ToInt32(0);

                logSb.AppendFormat("请求结束时间:{0:yyyy-MM-dd HH:mm:ss.fff}{1}", DateTime.Now, Environment.NewLine);
                logSb.AppendFormat("PackageResultCode={0}{1}", resultCode, Environment.NewLine);
                logSb.AppendFormat("ResultMessage={0}{1}", HttpUtility.UrlDecode(res.Headers.Get("ResultMessage")), Environment.NewLine);
                logSb.AppendFormat("BodyEncryptType={0}{1}", encryType, Environment.NewLine);

                ms = new MemoryStream();
                // The body is copied in 255-byte chunks until Read returns 0, which yields the
                // whole body as one array.
                byte[] read = new byte[255];
                int size = resStream.Read(read, 0, read.Length);
                while (size > 0)
                {
                    ms.Write(read, 0, size);
                    size = resStream.Read(read, 0, read.Length);
                }
                read = ms.ToArray();

                string resString = string.Empty;
                // The body is decoded only for result code 0 with a non-empty body; otherwise the
                // callback receives an empty string along with the code.
                if (resultCode == 0 && read != null && read.Length > 0)
                {
                    resString = ServiceBytesPwdHelper.Decrypt(read, (short)encryType,httpInfo);

                    logSb.AppendFormat("请求返回值={1}{0}{1}", resString, Environment.NewLine);
                }
                processDataCallback.Invoke(actionId, resString, resultCode,keyId);
            }
            finally
            {
                // Closing in finally releases the connection even when the callback throws.
                if (ms != null) ms.Close();
                if (resStream != null) resStream.Close();
                if (res != null) res.Close();
            }
        }

    }

    /// <summary>
    /// The codes shared by Encry and Decrypt are: 0 plain UTF-8, 1 gzip, 6 3DES with tripleDesKey,
    /// 3 3DES then gzip, 5 3DES with speTripleDesKey, 7 the same as 5 then gzip, and 4 RSA with
    /// Modulus and Exponent.
    /// </summary>
    public class ServiceBytesPwdHelper
    {
        public static string Decrypt(byte[] repArr,short encryType, HttpClientInfo info)
        {
            string resString = string.Empty;
            // Only 0, 1, 3, 5 and 6 are handled; any other code, including 4 and 7, returns an
            // empty string.
            switch (encryType)
            {
                case 0:
                    resString = Encoding.UTF8.GetString(repArr);
                    break;
                case 1:
                    resString = GZipUtility.DeCompressStringFromArray(repArr);
                    break;
                case 6:
                    resString = Encoding.UTF8.GetString(CryptographyUtility.TripleDesDecrypt(info.tripleDesKey, null, repArr, Encoding.UTF8));
                    break;
                // Type 3 reverses Encry's order: decompress first, then decrypt.
                case 3:
                    byte[] zipData = GZipUtility.DeCompress(repArr);
                    byte[] repArr2 = CryptographyUtility.TripleDesDecrypt(info.tripleDesKey, null, zipData, Encoding.UTF8);
                    resString = Encoding.UTF8.GetString(repArr2);
                    break;
                case 5://TripleDes加密2
                    // For type 5 only, every NUL character is removed from the decrypted text.
                    resString = Encoding.UTF8.GetString(CryptographyUtility.TripleDesDecrypt(info.speTripleDesKey, null, repArr, Encoding.UTF8)).Replace( "\0", string.Empty);
                    break;
                
            }

            return resString;
        }

        /// <summary>
        /// Same mapping as the overload above, but the keys are read from a WebSocketClientInfo.
        /// </summary>
        public static string Decrypt(byte[] repArr, short encryType, EDA_Frame.WebSocket.WebSocketClientInfo info)
        {
            string resString = string.Empty;
            switch (encryType)
            {
                case 0:
                    resString = Encoding.UTF8.GetString(repArr);
                    break;
                case 1:
                    resString = GZipUtility.DeCompressStringFromArray(repArr);
                    break;
                case 6:
                    resString = Encoding.UTF8.GetString(CryptographyUtility.TripleDesDecrypt(info.tripleDesKey, null, repArr, Encoding.UTF8));
                    break;
                case 3:
                    byte[] zipData = GZipUtility.DeCompress(repArr);
                    byte[] repArr2 = CryptographyUtility.TripleDesDecrypt(info.tripleDesKey, null, zipData, Encoding.UTF8);
                    resString = Encoding.UTF8.GetString(repArr2);
                    break;
                case 5://TripleDes加密2
                    resString = Encoding.UTF8.GetString(CryptographyUtility.TripleDesDecrypt(info.speTripleDesKey, null, repArr, Encoding.UTF8)).Replace("\0", string.Empty);
                    break;

            }

            return resString;
        }

        /// <summary>
        /// The string is UTF-8 encoded for every type except 4, which RSA-encrypts the original
        /// string. An unlisted type returns null.
        /// </summary>
        public static byte[] Encry(string paramString, short encryType, HttpClientInfo info)
        {
            byte[] postByte = null;

            byte[] contentByte = Encoding.UTF8.GetBytes(paramString);
            switch (encryType)
            {
                case 0:
                    postByte = contentByte;
                    break;
                case 1:
                    postByte = GZipUtility.Compress(contentByte);
                    break;
                case 6:
                    postByte = CryptographyUtility.TripleDesEncrypt(info.tripleDesKey, null, contentByte, Encoding.UTF8, CipherMode.ECB);
                    break;
                case 3:
                    // Encrypts and then compresses, the reverse of Decrypt's type 3.
                    byte[] destr = CryptographyUtility.TripleDesEncrypt(info.tripleDesKey, null, contentByte, Encoding.UTF8, CipherMode.ECB);

                    postByte = GZipUtility.Compress(destr);
                    break;
                case 4:
                    postByte = CryptographyUtility.RsaEncryptByParameters(paramString, info.Modulus, info.Exponent);
                    break;
                case 5://TripleDes加密2
                    postByte = CryptographyUtility.TripleDesEncrypt(info.speTripleDesKey, null, contentByte, Encoding.UTF8, CipherMode.ECB);
                    break;
                case 7://TripleDes加密2后压缩
                    byte[] destr2 = CryptographyUtility.TripleDesEncrypt(info.speTripleDesKey, null, contentByte, Encoding.UTF8, CipherMode.ECB);
                    postByte = GZipUtility.Compress(destr2);
                    break;
            }
            return postByte;
        }


        /// <summary>
        /// ATTENTIONATTENTIONATTENTION
        /// TRIPLE DES KEY LENGTH : 24
        /// </summary>
        /// <returns></returns>
        public static byte[] Encry(byte[] paramString, short encryType, HttpClientInfo info)
        {
            byte[] postByte = null;

            byte[] contentByte = paramString;
            switch (encryType)
            {
                case 0:
                    postByte = contentByte;
                    break;
                case 1:
                    postByte = GZipUtility.Compress(contentByte);
                    break;
                case 6:
                    postByte = CryptographyUtility.TripleDesEncrypt(info.tripleDesKey, null, contentByte, Encoding.UTF8, CipherMode.ECB);
                    break;
                case 3:
                    byte[] destr = CryptographyUtility.TripleDesEncrypt(info.tripleDesKey, null, contentByte, Encoding.UTF8, CipherMode.ECB);
                    postByte = GZipUtility.Compress(destr);
                    break;
                case 4:
                    postByte = CryptographyUtility.RsaEncryptByParameters(Encoding.UTF8.GetString(paramString), info.Modulus, info.Exponent);
                    break;
                case 5://TripleDes加密2
                    postByte = CryptographyUtility.TripleDesEncrypt(info.speTripleDesKey, null, contentByte, Encoding.UTF8, CipherMode.ECB);
                    break;
                case 7://TripleDes加密2后压缩
                    byte[] destr2 = CryptographyUtility.TripleDesEncrypt(info.speTripleDesKey, null, contentByte, Encoding.UTF8, CipherMode.ECB);
                    postByte = GZipUtility.Compress(destr2);
                    break;
            }
            return postByte;
        }

        /// <summary>
        /// Builds a 24-character key from a cryptographic random source, matching the 24-character
        /// length noted on Encry.
        /// </summary>
        public static string Generate3DesKey() {
            StringBuilder sb = new StringBuilder();
            using (RandomNumberGenerator rand = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < 24; i++)
                {
                    rand.GetBytes(buffer);
                    // Each draw maps a random 32-bit value to 48 plus a remainder from 0 to 78, so
                    // characters run from '0' (48) to '~' (126). For example, a value of 1000
                    // gives 48 + 1000 % 79 = 48 + 52 = 100, which is 'd'.
                    sb.Append((char)(48 + (int)(BitConverter.ToUInt32(buffer, 0) % 79)));
                }
            }
            // None of these characters is whitespace, so Trim keeps all 24.
            return sb.ToString().Trim();
        }
    }
}
