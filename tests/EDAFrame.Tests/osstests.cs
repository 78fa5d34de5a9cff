/*
 * Checks AliyunOSSHelper against a per-test temp folder. It covers file MD5 and size, reading a
 * file another stream holds open, in-use detection, and uploads written under an endpoint folder.
 * An upload returns the URL, MD5 and size, and gives size -2 when the given local MD5 matches.
 * With a key, it stores a password zip whose reported MD5 is still that of the plain file. The
 * zipping paths checked here leave no Temp.key behind.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using CommonUtility;
using EDA_Frame.Oss;
using Xunit;

namespace EDAFrame.Tests
{
    // The Aliyun.OSS stand-in stores uploads under its endpoint folder. The helper zips to
    // Application.StartupPath\Cache\Temp.key, so these tests run one after another in this class.
    public class OssTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "osstest" + Guid.NewGuid().ToString("N"));
        readonly string file;
        readonly string tempKey = Path.Combine(Application.StartupPath, "Cache", "Temp.key");
        readonly byte[] content = new byte[5000];
        readonly AliyunOSSHelper helper = new AliyunOSSHelper();

        public OssTests()
        {
            // Seed 5 gives the same 5000 bytes on every run.
            new Random(5).NextBytes(content);
            Directory.CreateDirectory(root);
            file = Path.Combine(root, "board.brd");
            File.WriteAllBytes(file, content);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
            var cache = Path.GetDirectoryName(tempKey);
            // The Cache folder is removed only when empty, so entries these tests did not make
            // stay.
            if (Directory.Exists(cache) && Directory.GetFileSystemEntries(cache).Length == 0) Directory.Delete(cache);
        }

        string Md5(byte[] data)
        {
            // Base64 of the MD5 digest, the form getFileMd5 returns.
            using (var md5 = MD5.Create()) return Convert.ToBase64String(md5.ComputeHash(data));
        }

        OssUploadFileInfo Upload(string ossName, string key, string localMd5)
        {
            return helper.UploadResWithTokten(Path.Combine(root, "oss"), "id", "secret", "token", file, ossName, "bucket", "http://127.0.0.1/res", key, localMd5);
        }

        [Fact]
        public void FileMd5SizeAndUse()
        {
            Assert.Equal(Md5(content), helper.getFileMd5(file));
            // A missing file gives an empty string instead of an exception.
            Assert.Equal("", helper.getFileMd5(file + ".missing"));
            // With a password the hash differs from the plain file's, and the Temp.key used for it
            // is gone afterwards.
            var zipped = helper.getFileMd5(file, "pw");
            Assert.NotEqual("", zipped);
            Assert.NotEqual(Md5(content), zipped);
            Assert.False(File.Exists(tempKey));
            Assert.Equal(5000, helper.getFileSize(file));
            // Another stream open with ReadWrite sharing does not stop the hash or the size from
            // being read.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                Assert.Equal(Md5(content), helper.getFileMd5(file));
                Assert.Equal(5000, helper.getFileSize(file));
            }

            Assert.False(helper.IsFileInUse(file));
            // FileShare.None locks out every other opener, which IsFileInUse reports as true.
            using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Assert.True(helper.IsFileInUse(file));
            }
        }

        [Fact]
        public void UploadStoresTheFileOnce()
        {
            var result = Upload("pcb/board.brd", "", "");
            // The URL is the base URL, a slash and the OSS name.
            Assert.Equal("http://127.0.0.1/res/pcb/board.brd", result.pcburl);
            Assert.Equal(Md5(content), result.pcbmd5);
            Assert.Equal(5000, result.pcbsize);
            Assert.Equal("", result.filekey);
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(root, "oss", "bucket", "pcb", "board.brd")));

            // Passing the stored file's MD5 as localMd5 gives size -2 instead of a byte count.
            Assert.Equal(-2, Upload("pcb/board.brd", "", result.pcbmd5).pcbsize);
        }

        [Fact]
        public void UploadWithKeyStoresThePasswordZip()
        {
            var result = Upload("pcb/board.zip", "pw", "");
            var stored = Path.Combine(root, "oss", "bucket", "pcb", "board.zip");
            Assert.Equal(Md5(content), result.pcbmd5);
            Assert.Equal("pw", result.filekey);
            // The size is that of the stored zip, while pcbmd5 stays the plain file's hash.
            Assert.Equal(new FileInfo(stored).Length, result.pcbsize);
            Assert.False(File.Exists(tempKey));

            var unzipped = Path.Combine(root, "unzipped.brd");
            Assert.True(GZipUtility.DecompressFile(stored, unzipped, "pw"));
            Assert.Equal(content, File.ReadAllBytes(unzipped));
        }
    }
}
