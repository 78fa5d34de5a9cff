// Stand-in for the Aliyun.OSS object storage SDK (not served by NuGet here), with only what
// EDA_Frame.Oss.AliyunOSSHelper calls. The endpoint is a local folder: PutObject stores the file
// as endpoint/bucket/key after checking its Content-MD5. No sign-in: the credentials are unused.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using Aliyun.OSS.Model;
using Aliyun.OSS.Util;

namespace Aliyun.OSS
{
    public class OssClient
    {
        private readonly string endpoint;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret, string securityToken)
        {
            this.endpoint = endpoint;
        }

        /// <summary>
        /// Throws FileNotFoundException for a missing file and InvalidDataException when
        /// metadata.ContentMd5 is set and differs from the file's MD5; the stored copy is then
        /// left as it was.
        /// </summary>
        public PutObjectResult PutObject(string bucketName, string key, string fileToUpload, ObjectMetadata metadata)
        {
            string md5;
            using (FileStream fs = File.OpenRead(fileToUpload))
            {
                md5 = OssUtils.ComputeContentMd5(fs, fs.Length);
            }
            if (metadata != null && !string.IsNullOrEmpty(metadata.ContentMd5) && metadata.ContentMd5 != md5)
            {
                throw new InvalidDataException("InvalidDigest: Content-MD5 " + metadata.ContentMd5 + " does not match the uploaded data (" + md5 + ")");
            }
            string target = Path.Combine(Path.Combine(endpoint, bucketName), key);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(fileToUpload, target, true);
            return new PutObjectResult { HttpStatusCode = HttpStatusCode.OK };
        }
    }

    public class ObjectMetadata
    {
        /// <summary>
        /// Base64 of the MD5 of the object's bytes, as OssUtils.ComputeContentMd5 gives it.
        /// </summary>
        public string ContentMd5 { get; set; }
    }

    public class PutObjectResult : GenericResult
    {
    }
}

namespace Aliyun.OSS.Model
{
    public class GenericResult
    {
        public HttpStatusCode HttpStatusCode { get; set; }
    }
}

namespace Aliyun.OSS.Util
{
    public static class OssUtils
    {
        /// <summary>
        /// Base64 of the MD5 of the next partSize bytes of input (fewer at its end); the stream
        /// position is restored afterwards.
        /// </summary>
        public static string ComputeContentMd5(Stream input, long partSize)
        {
            long start = input.Position;
            using (MD5 md5 = MD5.Create())
            {
                byte[] buffer = new byte[81920];
                long left = partSize;
                int read;
                while (left > 0 && (read = input.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
                {
                    md5.TransformBlock(buffer, 0, read, null, 0);
                    left -= read;
                }
                md5.TransformFinalBlock(buffer, 0, 0);
                input.Position = start;
                return Convert.ToBase64String(md5.Hash);
            }
        }
    }
}
