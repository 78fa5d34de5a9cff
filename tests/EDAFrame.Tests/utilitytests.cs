/*
 * Exercises the CommonUtility helpers end to end against a per-instance temporary folder: gzip
 * byte and string round trips, zipping a folder and unzipping it both directly and through a
 * callback, password-protected single-file zips, header checks by extension, text and byte file
 * I/O, folder listing and copying, and saving an object to a file and reading it back. xUnit
 * builds a fresh class instance for each test, so each test gets its own root, and Dispose deletes
 * that root recursively afterward. Make and MakeSource lay out fixture files, and AssertSameFiles
 * checks that a copy or extraction reproduced the three-file tree MakeSource writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CommonUtility;
using Xunit;

namespace EDAFrame.Tests
{
    public class UtilityTests : IDisposable
    {
        /// <summary>
        /// The N format gives 32 hex digits with no dashes, so repeated or concurrent runs never
        /// share a folder; the folder itself only appears once a helper or test creates it.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "utiltest" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The check is needed because a test that wrote nothing leaves no folder, and
            // Directory.Delete throws on a missing path; true also removes nested files and
            // folders.
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        /// <summary>
        /// Creates any missing parent folders first, so nested names like src/sub/b.txt work, and
        /// returns the full path for use in asserts.
        /// </summary>
        string Make(string relative, string text)
        {
            var path = Path.Combine(root, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        // src holds a.txt, sub/b.txt and other/c.txt.
        string MakeSource()
        {
            Make("src/a.txt", "alpha");
            Make("src/sub/b.txt", "beta");
            Make("src/other/c.txt", "gamma");
            return Path.Combine(root, "src");
        }

        /// <summary>
        /// Only contents are compared, so extra files in dir would not fail this check.
        /// </summary>
        void AssertSameFiles(string dir)
        {
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(dir, "a.txt")));
            Assert.Equal("beta", File.ReadAllText(Path.Combine(dir, "sub", "b.txt")));
            Assert.Equal("gamma", File.ReadAllText(Path.Combine(dir, "other", "c.txt")));
        }

        [Fact]
        public void GzipRoundTrips()
        {
            // 3003 bytes that are almost all one repeated letter compress well, so the size
            // comparison below holds reliably.
            var bytes = Encoding.ASCII.GetBytes(new string('x', 3000) + "end");
            var packed = bytes.Compress();
            Assert.True(packed.Length < bytes.Length);
            Assert.Equal(bytes, GZipUtility.DeCompress(packed));
            // Non-ASCII characters in the string show that the text encoding survives the string
            // compress and decompress pair.
            Assert.Equal("板子 board", "板子 board".CompressStringToArray().DeCompressStringFromArray());
        }

        [Fact]
        public void FolderZipsAndUnzips()
        {
            var zip = Path.Combine(root, "src.zip");
            Assert.True(GZipUtility.CompressFilesInDirectory(MakeSource(), zip));
            using (var stream = File.OpenRead(zip))
            {
                Assert.True(GZipUtility.DecompressFilesFormZip(stream, Path.Combine(root, "out")));
            }
            AssertSameFiles(Path.Combine(root, "out"));

            // The callback records its result and signals finished; done stays null if the
            // callback never runs, which makes Assert.True(done) fail.
            bool? done = null;
            var finished = new ManualResetEvent(false);
            using (var stream = File.OpenRead(zip))
            {
                // The using block disposes the stream as soon as this call returns; the wait below
                // allows the callback up to 10 seconds.
                GZipUtility.DecompressFilesFormZipAsync(stream, Path.Combine(root, "async"), ok => { done = ok; finished.Set(); });
            }
            Assert.True(finished.WaitOne(10000));
            Assert.True(done);
            AssertSameFiles(Path.Combine(root, "async"));
        }

        [Fact]
        public void AsyncUnzipPastTheSizeCapReportsFailureOnce()
        {
            // A megabyte of zeros packs to far less than a tenth of its size.
            Directory.CreateDirectory(Path.Combine(root, "zeros"));
            // 1 << 20 is 1,048,576 zero bytes, far above the 1024 passed as the last argument
            // below, so the extraction must run past that limit.
            File.WriteAllBytes(Path.Combine(root, "zeros", "z.bin"), new byte[1 << 20]);
            var zip = Path.Combine(root, "zeros.zip");
            Assert.True(GZipUtility.CompressFilesInDirectory(Path.Combine(root, "zeros"), zip));
            var calls = new List<bool>();
            // On its own thread, as the wait for pending writes may never end.
            new Thread(() =>
            {
                using (var stream = File.OpenRead(zip))
                    GZipUtility.DecompressFilesFormZipAsync(stream, Path.Combine(root, "out"), ok => { lock (calls) calls.Add(ok); }, 1024);
            }) { IsBackground = true }.Start();
            // Polls up to 100 times at 100 ms, about 10 seconds in all, and stops at the first
            // callback.
            for (int i = 0; i < 100 && calls.Count == 0; i++) Thread.Sleep(100);
            // The extra second leaves time for a second callback to arrive, so the assertion can
            // tell a single false report from several.
            Thread.Sleep(1000);
            // The lock is taken because the callback adds to the list from another thread.
            lock (calls) Assert.Equal(new[] { false }, calls);
        }

        [Fact]
        public void FileZipsWithPassword()
        {
            var source = Make("plain.txt", "secret text");
            var zip = Path.Combine(root, "plain.zip");
            Assert.True(GZipUtility.CompressFile(source, zip, "pw"));
            var target = Path.Combine(root, "back", "plain.txt");
            Assert.True(GZipUtility.DecompressFile(zip, target, "pw"));
            Assert.Equal("secret text", File.ReadAllText(target));
            Assert.Equal("secret text", GZipUtility.DecompressFile(zip, "pw"));

            var wrong = Path.Combine(root, "wrong.txt");
            // A wrong password must return false and must not leave a partial output file behind.
            Assert.False(GZipUtility.DecompressFile(zip, wrong, "bad"));
            Assert.False(File.Exists(wrong));
            // The string overload is expected to report failure as an empty string rather than as
            // null or an exception.
            Assert.Equal("", GZipUtility.DecompressFile(zip, "bad"));

            // The 683rd character spans bytes 2047 to 2049, across the first 2048-byte chunk.
            var text = "a" + new string('板', 1000);
            // Raw bytes are written in Encoding.Default, and this time with an empty password, so
            // the decompressed text must decode back to the same characters.
            File.WriteAllBytes(source, Encoding.Default.GetBytes(text));
            Assert.True(GZipUtility.CompressFile(source, zip, ""));
            Assert.Equal(text, GZipUtility.DecompressFile(zip, ""));
        }

        [Fact]
        public void BareFileNamesWriteInTheWorkingDirectory()
        {
            // The working directory is process-wide, so it is restored in finally even when an
            // assert throws; any code running concurrently in the process sees the change while it
            // lasts.
            var cwd = Environment.CurrentDirectory;
            Directory.CreateDirectory(root);
            Environment.CurrentDirectory = root;
            try
            {
                // Every name in these three calls has no folder part, so each one must resolve
                // against root.
                Assert.True(FileUtility.WriteByteArrayToNewFile("bare.txt", Encoding.UTF8.GetBytes("bare")));
                Assert.True(GZipUtility.CompressFile("bare.txt", "bare.zip", ""));
                Assert.True(GZipUtility.DecompressFile("bare.zip", "back.txt", ""));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
            // Checked through a full path after the directory is restored, which proves the file
            // really landed in root.
            Assert.Equal("bare", File.ReadAllText(Path.Combine(root, "back.txt")));
        }

        [Fact]
        public void FileContentMustMatchItsExtension()
        {
            // Four-byte headers named for their formats; the checks below pair each one with
            // matching and mismatched extensions.
            var jpg = new byte[] { 255, 216, 255, 224 };
            var png = new byte[] { 137, 80, 78, 71 };
            var zip = new byte[] { 80, 75, 3, 4 };
            Assert.True(FileUtility.CheckFileValid(jpg, ".jpg"));
            Assert.True(FileUtility.CheckFileValid(png, "png"));
            // Expected to pass even though a png header is paired with an uppercase JPEG
            // extension; the leading dot on ".jpg" above is also expected to be accepted.
            Assert.True(FileUtility.CheckFileValid(png, "JPEG"));
            Assert.True(FileUtility.CheckFileValid(zip, "zip"));
            Assert.True(FileUtility.CheckFileValid(Encoding.UTF8.GetBytes("{\"a\":1}"), "json"));
            Assert.False(FileUtility.CheckFileValid(jpg, "zip"));
            // A zero byte in the middle is expected to make the bytes fail as text.
            Assert.False(FileUtility.CheckFileValid(new byte[] { 65, 0, 66 }, "txt"));
            Assert.False(FileUtility.CheckFileValid(new byte[] { 71, 73, 70, 56 }, "gif"));
            // Both the header under gif and a two-byte cut of the jpg header are expected to fail.
            Assert.False(FileUtility.CheckFileValid(new byte[] { 255, 216 }, "jpg"));
        }

        [Fact]
        public void FilesWriteLoadAndRead()
        {
            var path = Path.Combine(root, "new", "data.txt");
            // Mixed CRLF and LF endings show that the load methods return the text unchanged,
            // while ReadText ends each line with Environment.NewLine, including the last.
            Assert.True(FileUtility.WriteByteArrayToNewFile(path, Encoding.UTF8.GetBytes("one\r\ntwo\nthree")));
            Assert.Equal("one\r\ntwo\nthree", FileUtility.LoadFileToUTF8String(path));
            Assert.Equal("one\r\ntwo\nthree", FileUtility.LoadFileToDefaultString(path));
            // A missing file gives null for bytes but an empty string for text.
            Assert.Null(FileUtility.LoadFileToByteArray(path + ".missing"));
            Assert.Equal("", FileUtility.LoadFileToUTF8String(path + ".missing"));
            var nl = Environment.NewLine;
            Assert.Equal("one" + nl + "two" + nl + "three" + nl, FileUtility.ReadText(path, null));
            // Arguments 1 and 5 skip "one" and return only the two remaining lines, and read
            // reports how many lines were actually returned.
            Assert.Equal("two" + nl + "three" + nl, FileUtility.ReadText(path, null, 1, 5, out int read));
            Assert.Equal(2, read);

            Assert.True(FileUtility.WriteAllText(path, "板子"));
            Assert.Equal("板子" + nl, FileUtility.ReadText(path, Encoding.UTF8));
            // Expected to fail because the folder "none" does not exist, unlike the write at the
            // top, where the "new" folder is created.
            Assert.False(FileUtility.WriteAllText(Path.Combine(root, "none", "x.txt"), "x"));
        }

        [Fact]
        public void FolderFilesListAndCopy()
        {
            var src = MakeSource();
            var paths = FileUtility.GetFilePathsInDirectory(src);
            // Sorted ordinally because the listing order is not fixed; the expected paths are
            // relative to src and use backslashes.
            paths.Sort(StringComparer.Ordinal);
            Assert.Equal(new[] { "a.txt", "other\\c.txt", "sub\\b.txt" }, paths);

            Assert.True(FileUtility.CopyFilesInDirectory(src, Path.Combine(root, "all")));
            AssertSameFiles(Path.Combine(root, "all"));
            var only = Path.Combine(root, "only");
            // With "sub/" as the only entry, only the file under sub is expected to be copied.
            Assert.True(FileUtility.CopyFilesInDirectory(src, only, new List<string> { "sub/" }));
            Assert.Equal(new[] { Path.Combine(only, "sub", "b.txt") }, Directory.GetFiles(only, "*", SearchOption.AllDirectories));
        }

        /// <summary>
        /// Public fields holding a string and a list check that both kinds of value survive saving
        /// and loading.
        /// </summary>
        class Settings
        {
            public string Name;
            public List<int> Sizes;
        }

        [Fact]
        public void PersistObjectsRoundTrip()
        {
            var path = Path.Combine(root, "settings.json");
            Directory.CreateDirectory(root);
            Assert.True(FileUtility.SavePersistObject(path, new Settings { Name = "board", Sizes = new List<int> { 1, 2 } }));
            var back = FileUtility.GetPersistObject<Settings>(path);
            Assert.Equal("board", back.Name);
            Assert.Equal(new[] { 1, 2 }, back.Sizes);
            // A missing file gives null rather than an exception.
            Assert.Null(FileUtility.GetPersistObject<Settings>(path + ".missing"));
        }
    }
}
