namespace EDA_Frame.Oss
{
    /// <summary>
    /// Outcome of AliyunOSSHelper.UploadResWithTokten: on success the uploaded size, URL, MD5 of
    /// the local file and zip key; on failure a negative pcbsize with the reason in pcburl.
    /// </summary>
    public class OssUploadFileInfo
    {
        public long pcbsize;
        public string pcburl;
        public string pcbmd5;
        public string filekey;
    }
}
