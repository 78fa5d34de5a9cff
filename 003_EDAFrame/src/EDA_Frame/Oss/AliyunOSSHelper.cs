/*
 * Uploads a local file to OSS with temporary credentials, optionally compressing it with a key
 * into a fixed temp file first. The result comes back in OssUploadFileInfo, where pcbsize also
 * serves as a status: -3 compression failed, -2 same MD5 as the given one, -1 upload or other
 * error, and otherwise the uploaded size. The MD5 helpers use the OSS SDK's Content-MD5
 * computation. IsFileInUse is polled before the temp file is deleted.
 */
using Aliyun.OSS;
using Aliyun.OSS.Util;
using CommonUtility;
using System;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace EDA_Frame.Oss
{
    public class AliyunOSSHelper
    {

        /// <summary>
        /// Returns an empty string for a missing file. The file is opened with ReadWrite sharing,
        /// so a file still open elsewhere can be hashed.
        /// </summary>
        public string getFileMd5(string filePath)
        {
            string filemd5 = string.Empty;
            if (!FileHelper.IsExistFile(filePath))
                return string.Empty;
            using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                filemd5 = OssUtils.ComputeContentMd5(fs, fs.Length);
            }
            return filemd5;
        }
        public long getFileSize(string filePath)
        {
            using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return fs.Length;
            }
        }

        /// <summary>
        /// Tries an exclusive read open; any exception, including a missing file, counts as in use.
        /// </summary>
        public bool IsFileInUse(string fileName)
        {
            bool inUse = true;
            FileStream fs = null;
            try
            {
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read,
                FileShare.None);

                inUse = false;
            }
            catch
            {
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
            return inUse;
        }
        /// <summary>
        /// Hashes what would be uploaded for this key, which is the file compressed into the temp
        /// path. The temp file is removed only for a non-empty key, and any exception yields an
        /// empty string.
        /// </summary>
        public string getFileMd5(string filePath, string key)
        {
            string filemd5 = string.Empty;
            // Every call uses the same Cache\Temp.key path under the application folder.
            string tempfile = Application.StartupPath + "\\Cache\\Temp.key";

            if (!FileHelper.IsExistFile(filePath))
                return "";
            if (!Directory.Exists(Path.GetDirectoryName(tempfile)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(tempfile));
            }
            try
            {
                if (GZipUtility.CompressFile(filePath, tempfile, key))
                {
                    filemd5 = getFileMd5(tempfile);
                }
                if (key.Length > 0)
                    FileHelper.DeleteFile(tempfile);
            }
            catch (Exception ex)
            {
                filemd5 = string.Empty;
            }
            return filemd5;
        }

        public OssUploadFileInfo UploadResWithTokten(string endpoint, string accessKeyId, string accessKeySecret, string securityToken,
            string localFilename, string ossFilename, string res_bucketName, string res_demopic, string key, string localMd5)
        {
            OssUploadFileInfo pcbInfo = new OssUploadFileInfo();
            string uploadUrl = "";

            string tempfile = Application.StartupPath + "\\Cache\\Temp.key";
            if (!Directory.Exists(Path.GetDirectoryName(tempfile)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(tempfile));
            }
            
            OssClient client = new OssClient(endpoint, accessKeyId, accessKeySecret, securityToken);
            try
            {
                string tempMD5 = string.Empty;
               
                // MD5 of the original file, stored as pcbmd5 on success.
                string filemd5 = getFileMd5(localFilename);
                string filename = ossFilename;
                if (key.Length > 0)
                {
                    if (!GZipUtility.CompressFile(localFilename, tempfile, key))
                    {
                        pcbInfo.pcbsize = -3;
                        pcbInfo.pcburl = "文件压缩失败";
                        return pcbInfo;
                    }
                    
                }
                else
                    tempfile = localFilename;
                tempMD5 = getFileMd5(tempfile);
                // localMd5 is compared with the MD5 of the file actually uploaded, which is what
                // getFileMd5(filePath, key) gives, not with the raw-file MD5 kept in pcbmd5.
                if (localMd5 == tempMD5)
                {
                    pcbInfo.pcbsize = -2;
                    pcbInfo.pcburl = "文件已上传过,请勿重复上传";
                    return pcbInfo;
                }

                // Sending ContentMd5 lets OSS check the received body against it.
                ObjectMetadata metadata = new ObjectMetadata()
                {
                    ContentMd5 = tempMD5
                };
                

                PutObjectResult result = client.PutObject(res_bucketName, filename, tempfile, metadata);
                if (result.HttpStatusCode == HttpStatusCode.OK)
                {
                    // On success, the public URL is res_demopic followed by / and the object name.
                    uploadUrl = string.Format("{0}/{1}", res_demopic, filename);
                }
                else
                {
                    pcbInfo.pcbsize = -1;
                    pcbInfo.pcburl = string.Format("本地文件:{0}上传文件:{1}/{2}失败！", localFilename, ossFilename, filename);
                    return pcbInfo;
                }
                pcbInfo.pcbmd5 = filemd5;
                pcbInfo.pcburl = uploadUrl;
                pcbInfo.filekey = key;
                pcbInfo.pcbsize = getFileSize(tempfile);
                if (key.Length > 0)
                {
                    int trytimes = 0;
                    // Checks up to 20 times, 100 ms apart (about 2 seconds), for the upload to
                    // release the temp file before deleting it.
                    while (IsFileInUse(tempfile)&& trytimes++ < 20)
                    {
                        Thread.Sleep(100);
                    }
                    FileHelper.DeleteFile(tempfile);
                }
            }
            catch (Exception ex)
            {
                pcbInfo.pcbsize = -1;
                pcbInfo.pcburl = ex.Message;
                // On error the temp file is removed only when a key was set, so an original file
                // used as tempfile is never deleted.
                if (FileHelper.IsExistFile(tempfile) && key.Length > 0)
                    FileHelper.DeleteFile(tempfile);
                return pcbInfo;
            }
            return pcbInfo;
        }
        
    }
}
