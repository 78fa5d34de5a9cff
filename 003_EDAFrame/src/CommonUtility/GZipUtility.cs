/*
 * GZip helpers compress and decompress whole byte arrays and UTF-8 strings in memory, and zip
 * helpers archive a directory tree, extract an archive into a folder, and pack or unpack a single
 * file with an optional password, all through SharpZipLib. The directory archiver reuses
 * FileUtility.GetFilePathsInDirectory and the same case-insensitive prefix filter as
 * FileUtility.CopyFilesInDirectory, so entry names are backslash paths relative to the root. Both
 * folder extractors cap total output at a multiple of the archive stream's length and skip any
 * entry whose resolved path falls outside the target folder, as decided by IsPathInsideDirectory.
 * The archiver and both folder extractors set the process-wide ZipStrings.CodePage to GBK, which
 * also applies to later zip work in the process.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;

namespace CommonUtility
{
    public static class GZipUtility
    {
        public static byte[] Compress(this byte[] source)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                // The buffer is 128 KB; Close writes the gzip trailer and also closes the memory
                // stream, so ToArray, which still works on a closed MemoryStream, has to come
                // after it.
                var gzip = new GZipOutputStream(memory, 1024 * 128);
                gzip.Write(source, 0, source.Length);
                gzip.Close();
                return memory.ToArray();
            }
        }

        public static string DeCompressStringFromArray(this byte[] source)
        {
            // A null array gives an empty string, but an array that is not gzip data throws from
            // DeCompress.
            if (source == null) return string.Empty;
            var data = DeCompress(source);
            return Encoding.UTF8.GetString(data, 0, data.Length);
        }

        public static byte[] DeCompress(byte[] source)
        {
            // Output is collected in 4 KB reads until the gzip stream reports no more data.
            using (GZipInputStream gzip = new GZipInputStream(new MemoryStream(source)))
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    int length;
                    byte[] buffer = new byte[4096];
                    while (true)
                    {
                        length = gzip.Read(buffer, 0, buffer.Length);
                        if (length > 0)
                            memory.Write(buffer, 0, length);
                        else
                            break;

                        // Once the output passes 50 MB, every further chunk is logged; past 500 MB
                        // reading stops and the bytes read so far are returned without an error,
                        // so the caller gets a truncated result.
                        if (memory.Length > 1024 * 1024 * 50)//50M
                        {
                            APPDebug.Log("memory.Length:" + memory.Length + ";sourcelength:" + source.Length + " DeCompress\\");
                        }

                        if (memory.Length > 1024 * 1024 * 500)//500M
                        {
                            APPDebug.Log("memory.Length:" + memory.Length + ";sourcelength:" + source.Length + " DeCompress\\");
                            break;
                        }
                    }
                    gzip.Close();
                    return memory.ToArray();
                }
            }
        }

        public static byte[] CompressStringToArray(this string source)
        {
            // Encoding as UTF-8 matches the decoding in DeCompressStringFromArray, so the two
            // round-trip a string.
            return Encoding.UTF8.GetBytes(source).Compress();
        }

        public static bool CompressFilesInDirectory(string directory, string destinationZipFileName)
        {
            // Passing null selects every file under the directory.
            return CompressFilesInDirectory(directory, destinationZipFileName, null);
        }

        public static bool CompressFilesInDirectory(string directory, string destinationZipFileName, List<string> specialPaths)
        {
            // Only the trailing backslash is added here; GetFilePathsInDirectory normalizes its
            // own copy, and directory + item below opens each file.
            if (!directory.EndsWith("\\")) directory += "\\";
            if (specialPaths != null && specialPaths.Count > 0)
            {
                for (int i = 0; i < specialPaths.Count; i++)
                {
                    // As in FileUtility.CopyFilesInDirectory, the caller's list is rewritten in
                    // place and selection is a case-insensitive prefix match on the relative path.
                    specialPaths[i] = specialPaths[i].Replace("/", "\\");
                }
            }
            ZipStrings.CodePage = Encoding.GetEncoding("gbk").CodePage;
            // FileMode.Create replaces an existing archive, and disposing the ZipOutputStream at
            // the end of the using block finishes the archive.
            using (ZipOutputStream zips = new ZipOutputStream(File.Open(destinationZipFileName, FileMode.Create)))
            {
                // Zip64 extensions are turned off, so entries are written with classic zip headers
                // only.
                zips.UseZip64 = UseZip64.Off;
                var filePaths = FileUtility.GetFilePathsInDirectory(directory);
                for (int i = 0; i < filePaths.Count; i++)
                {
                    var item = filePaths[i];
                    var isSelected = false;
                    if (specialPaths != null && specialPaths.Count > 0)
                    {
                        for (int j = 0; j < specialPaths.Count; j++)
                        {
                            if (item.StartsWith(specialPaths[j], StringComparison.OrdinalIgnoreCase))
                            {
                                isSelected = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        isSelected = true;
                    }
                    if (isSelected)
                    {
                        // Each entry is named by its relative path, e.g. "img\x.png", and the file
                        // is streamed in 512 KB chunks so a large file is never held in memory
                        // whole.
                        zips.PutNextEntry(new ZipEntry(item));
                        byte[] buffer = new byte[1024 * 1024 / 2];
                        using (var fs = File.OpenRead(directory + item))
                        {
                            int len = fs.Read(buffer, 0, buffer.Length);
                            while (len > 0)
                            {
                                zips.Write(buffer, 0, len);
                                len = fs.Read(buffer, 0, buffer.Length);
                            }
                        }
                    }
                }
            }
            // Errors propagate as exceptions; true is returned whenever the loop completes.
            return true;
        }

        /// <summary>
        /// 解压文件
        /// </summary>
        public static bool DecompressFilesFormZip(Stream zipFileStream, string decompressToDir, int bufferSize = 1024 * 512, int? maxMultiple = 10)
        {
            decompressToDir = decompressToDir.Replace("/", "\\");
            if (!decompressToDir.EndsWith("\\")) decompressToDir += "\\";
            if (!Directory.Exists(decompressToDir))
            {
                Directory.CreateDirectory(decompressToDir);
            }
            // The cap is the stream length times maxMultiple, e.g. a 2 MB archive with the default
            // 10 allows 20 MB of output summed over all entries; a null maxMultiple removes the
            // cap, and the stream must support Length.
            long maxSize = zipFileStream.Length; //预估压缩最大值
            long actualSize = 0; //实际大小
            if (maxMultiple != null) maxSize = maxSize * maxMultiple.Value;

            ZipStrings.CodePage = Encoding.GetEncoding("gbk").CodePage;

            using (ZipInputStream zip = new ZipInputStream(zipFileStream))
            {
                ZipEntry entry = null;

                while ((entry = zip.GetNextEntry()) != null)
                {
                    string path = decompressToDir + entry.Name;
                    // Entries whose names climb out of the target, such as "..\x.txt", are logged
                    // and skipped instead of written.
                    if (!IsPathInsideDirectory(path, decompressToDir))
                    {
                        APPDebug.Log("Skip zip entry outside target directory:" + entry.Name);
                        continue;
                    }
                    // For a directory entry such as "sub\" this yields the entry's own folder, so
                    // directory entries are created here and then passed over by the IsFile check.
                    string directory = Path.GetDirectoryName(path);
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    if (entry.IsFile)
                    {
                        using (FileStream writer = File.Create(path))
                        {
                            int size = 0;
                            while (true)
                            {
                                byte[] data = new byte[bufferSize];
                                size = zip.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    writer.Write(data, 0, size);
                                    if (maxMultiple != null)
                                    {
                                        actualSize += size;
                                        if (actualSize > maxSize)
                                        {
                                            // Exceeding the cap returns false at once; files
                                            // already written, including the partly written
                                            // current one, stay on disk.
                                            return false;
                                        }
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                            writer.Close();
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Extracts like DecompressFilesFormZip but writes each chunk with BeginWrite; callBack
        /// gets true once every write has finished, or false after a write error or the size cap.
        /// </summary>
        public static void DecompressFilesFormZipAsync(Stream zipFileStream, string decompressToDir, Action<bool> callBack, int bufferSize = 1024 * 512, int? maxMultiple = 10)
        {
            decompressToDir = decompressToDir.Replace("/", "\\");
            if (!decompressToDir.EndsWith("\\")) decompressToDir += "\\";
            if (!Directory.Exists(decompressToDir))
            {
                Directory.CreateDirectory(decompressToDir);
            }
            long maxSize = zipFileStream.Length; //预估压缩最大值
            long actualSize = 0; //实际大小
            if (maxMultiple != null) maxSize = maxSize * maxMultiple.Value;
            // State shared between this thread and the BeginWrite completions: lockObj and
            // callbackCalled make callBack run at most once, canExecute turns false on a write
            // error or the size cap and stops both loops, asyncNumber counts writes in flight, and
            // needContinue turns false after the last entry so that a completion may report
            // success.
            object lockObj = new object();
            bool callbackCalled = false;
            bool canExecute = true;
            var asyncNumber = 0;
            var needContinue = true;

            ZipStrings.CodePage = Encoding.GetEncoding("gbk").CodePage;

            using (ZipInputStream zip = new ZipInputStream(zipFileStream))
            {
                ZipEntry entry = null;

                while ((entry = zip.GetNextEntry()) != null && canExecute)
                {
                    string path = decompressToDir + entry.Name;
                    if (!IsPathInsideDirectory(path, decompressToDir))
                    {
                        APPDebug.Log("Skip zip entry outside target directory:" + entry.Name);
                        continue;
                    }
                    string directory = Path.GetDirectoryName(path);
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    if (entry.IsFile)
                    {
                        using (FileStream writer = File.Create(path, bufferSize, FileOptions.Asynchronous))
                        {
                            int size = 0;
                            while (canExecute)
                            {
                                // A new buffer for each read is needed here because BeginWrite may
                                // still be reading the previous one when the next chunk arrives.
                                byte[] data = new byte[bufferSize];
                                size = zip.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    // The counter rises before BeginWrite, so a completion that
                                    // runs at once cannot take it below the real number of pending
                                    // writes, and the SpinWait below cannot pass before this write
                                    // is counted.
                                    Interlocked.Increment(ref asyncNumber);
                                    writer.BeginWrite(data, 0, size, (ar) =>
                                    {
                                        try
                                        {
                                            writer.EndWrite(ar);
                                        }
                                        catch (Exception ex)
                                        {
                                            APPDebug.Log(ex.Message);
                                            canExecute = false;
                                        }
                                        // Decrementing before the checks lets a completion that
                                        // finishes last see asyncNumber == 0.
                                        Interlocked.Decrement(ref asyncNumber);
                                        if (!callbackCalled)
                                        {
                                            //收到调用回调---完成解压
                                            lock (lockObj)
                                            {
                                                if (!callbackCalled)
                                                {
                                                    // A failed write reports false at once, even while
                                                    // other writes are still pending.
                                                    if (!canExecute)
                                                    {
                                                        callbackCalled = true;
                                                        callBack(false);
                                                    }
                                                    else if (!needContinue && asyncNumber == 0)
                                                    {
                                                        callbackCalled = true;
                                                        callBack(true);
                                                    }
                                                }
                                            }

                                        }
                                    }, null);
                                    // Going over the size cap stops the loop; callBack then gets
                                    // false.
                                    if (canExecute && maxMultiple != null)
                                    {
                                        // After canExecute turns false, the entry loop's own
                                        // condition also fails, so no further entry is extracted.
                                        actualSize += size;
                                        if (actualSize > maxSize)
                                        {
                                            canExecute = false;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                            // The stream is closed below, so its pending writes must end first.
                            SpinWait.SpinUntil(() => asyncNumber == 0);

                        }
                    }
                }
                // The per-file SpinWait has let every write end by this point, so the final result
                // is normally sent by the check below on this thread.
                needContinue = false;
            }
            if (asyncNumber == 0)
            {
                //收到调用回调---完成解压
                if (!callbackCalled)
                {
                    lock (lockObj)
                    {
                        if (!callbackCalled)
                        {
                            callbackCalled = true;
                            // callBack receives true only if no write failed and the cap was not
                            // exceeded; the method returns only after extraction and every write
                            // have ended.
                            callBack(canExecute);
                        }
                    }
                }
            }
        }

        private static bool IsPathInsideDirectory(string path, string baseDir)
        {
            // GetFullPath resolves "." and ".." segments, and the trailing backslash keeps a
            // sibling such as "C:\out2\" from matching base "C:\out\"; e.g. "C:\out\..\evil.txt"
            // resolves to "C:\evil.txt" and returns false.
            string fullBase = Path.GetFullPath(baseDir).Replace("/", "\\");
            if (!fullBase.EndsWith("\\")) fullBase += "\\";
            string fullPath = Path.GetFullPath(path).Replace("/", "\\");
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 将文件压缩到另一个文件
        /// </summary>
        /// <param name="sourceFile">要压缩的文件</param>
        /// <param name="destinationFile">需要生成的文件</param>
        /// <param name="key">密钥</param>
        public static bool CompressFile(string sourceFile, string destinationFile, string key)
        {
            // A missing source returns false before the destination is created.
            if (!FileHelper.IsExistFile(sourceFile))
            {
                return false;
            }

            try
            {
                using (FileStream fileStreamDestination = File.Create(destinationFile))
                {
                    using (ZipOutputStream zipOutputStream = new ZipOutputStream(fileStreamDestination))
                    {
                        using (FileStream fileStreamSource = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
                        {
                            // Only the file name becomes the entry name, so no folder structure
                            // goes into the archive.
                            ZipEntry zipEntry = new ZipEntry(Path.GetFileName(sourceFile));
                            // A non-empty key sets the password; a null key throws here and lands
                            // in the catch below, which deletes the destination and returns false.
                            if (key.Length > 0)
                            {
                                zipOutputStream.Password = key;
                            }
                            zipOutputStream.PutNextEntry(zipEntry);
                            zipOutputStream.SetLevel(6);
                            // The buffer is the whole source length, so the first Read normally
                            // takes the entire file and the loop repeats only if Read returns
                            // less.
                            byte[] data = new byte[fileStreamSource.Length];
                            int size = fileStreamSource.Read(data, 0, data.Length);
                            while (size > 0)
                            {
                                zipOutputStream.Write(data, 0, size);
                                size = fileStreamSource.Read(data, 0, data.Length);
                            }
                            fileStreamSource.Close();
                        }
                        zipOutputStream.Finish();
                        zipOutputStream.Close();
                    }
                    fileStreamDestination.Close();
                }
            }
            catch (Exception ex)
            {
                // On any failure the partly written destination is removed before false is
                // returned.
                APPDebug.Log(ex.Message);
                if (FileHelper.IsExistFile(destinationFile))
                {
                    FileHelper.DeleteFile(destinationFile);
                }
                return false;
            }
            return true;
        }

        public static bool DecompressFile(string zipFile, string targetFile, string key)
        {
            if (!FileHelper.IsExistFile(zipFile))
            {
                return false;
            }

            try
            {
                using (ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(zipFile)))
                {
                    if (key.Length > 0)
                    {
                        zipInputStream.Password = key;
                    }
                    ZipEntry zipEntry;
                    while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                    {
                        // targetFile's folder is created when missing; a bare file name has an
                        // empty directory name and skips this.
                        if (Path.GetDirectoryName(targetFile) != "" && !Directory.Exists(Path.GetDirectoryName(targetFile)))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(targetFile));
                        }
                        // File.Create truncates targetFile for each entry, so an archive with
                        // several entries leaves only the last entry's content in it.
                        using (FileStream fileStream = File.Create(targetFile))
                        {
                            int num = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                num = zipInputStream.Read(data, 0, data.Length);
                                if (num > 0)
                                    fileStream.Write(data, 0, num);
                                else
                                    break;
                            }
                            fileStream.Close();
                        }
                    }
                    zipInputStream.Close();
                }
            }
            catch (Exception ex)
            {
                APPDebug.Log(ex.Message);
                if (FileHelper.IsExistFile(targetFile))
                {
                    FileHelper.DeleteFile(targetFile);
                }
                return false;
            }
            return true;
        }


        public static string DecompressFile(string zipFile, string key)
        {
            if (!FileHelper.IsExistFile(zipFile))
            {
                return string.Empty;
            }
            string text = string.Empty;
            try
            {
                using (ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(zipFile)))
                {
                    if (key.Length > 0)
                    {
                        zipInputStream.Password = key;
                    }
                    ZipEntry zipEntry;
                    // One decoder serves all entries and all their chunks, so every entry's text
                    // is appended to one string in archive order.
                    Decoder decoder = Encoding.Default.GetDecoder();
                    while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                    {
                        int num = 2048;
                        byte[] data = new byte[2048];
                        // GetMaxCharCount(2048) sizes chars so that decoding any full chunk fits.
                        char[] chars = new char[Encoding.Default.GetMaxCharCount(data.Length)];
                        while (true)
                        {
                            num = zipInputStream.Read(data, 0, data.Length);
                            if (num > 0)
                            {
                                // Decoded with the ANSI code page; the decoder keeps the bytes of a
                                // character split across chunks until the rest arrives.
                                text += new string(chars, 0, decoder.GetChars(data, 0, num, chars, 0));
                            }
                            else
                                break;
                        }
                    }
                    zipInputStream.Close();
                }
            }
            catch (Exception ex)
            {
                APPDebug.Log(ex.Message);
                // A missing archive and any read or decoding error both give an empty string, so a
                // failure looks the same as an empty entry.
                return string.Empty;
            }
            return text;
        }

    }
}
