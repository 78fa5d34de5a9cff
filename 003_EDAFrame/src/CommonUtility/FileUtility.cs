/*
 * Static file helpers: a magic-byte and allow-list check of bytes against an extension, whole-file
 * loaders that return bytes or strings, text readers for a whole file or a window of lines,
 * writers that overwrite, a recursive lister that yields paths relative to a root, a copier built
 * on that lister, and UTF-8 JSON persistence of objects. The string loaders share
 * LoadFileToByteArray, which returns null instead of throwing, so a missing or unreadable file
 * reaches their callers as an empty string. GetFilePathsInDirectory returns backslash-separated
 * relative paths, and CopyFilesInDirectory and the zip archiver append them to the root again to
 * open each file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CommonUtility.Extension;

namespace CommonUtility
{
    public class FileUtility
    {
        /// <summary>
        /// 检查文件内容是否与扩展名相符。允许空的bytes，不报错。
        /// </summary>
        public static bool CheckFileValid(byte[] fileBytes, string ext)
        {
            // An empty or null extension, a null array, or an array shorter than three bytes all
            // yield false, so the reads of bytes 0 and 1 below are always in range.
            if (ext.IsNullOrEmpty() || fileBytes == null || fileBytes.Length < 3)
                return false;

            // Leading and trailing dots are stripped, so ".PNG" becomes "PNG"; case is handled by
            // EqualsIgnoreCase and ToLowerInvariant below.
            ext = ext.Trim(new char[] { '.' });

            //下面这段代码只是暂时过滤不想要的扩展名。
            List<string> allowedExts = new List<string> { "jpg", "jpeg", "png", "txt", "json", "zip", "svg" };
            // Only the seven listed extensions pass; any other extension returns false before the
            // bytes are examined.
            if (!allowedExts.Exists(item => item.EqualsIgnoreCase(ext)))
                return false;

            // The first two bytes are written as decimal numbers and joined with no separator,
            // e.g. bytes 255 and 216 give "255216" and bytes 80 and 75 give "8075".
            String fileClass = "" + fileBytes[0] + fileBytes[1];

            switch (ext.ToLowerInvariant())
            {
                case "jpg":
                case "jpeg":
                    // jpg, jpeg and png each accept both signatures, "255216" and "13780".
                    return fileClass == "255216" || fileClass == "13780";
                case "png":
                    return fileClass == "13780" || fileClass == "255216";
                case "gif":
                    return fileClass == "717300";
                case "txt":
                case "json":
                case "svg":
                    // Text-like extensions are judged by content alone: a zero byte anywhere fails
                    // them.
                    return CheckIsTextFile(fileBytes);
                case "zip":
                    return fileClass == "8075";
                //------其他的没有处理。
                default:
                    return false;
            }
        }

        /// <summary>
        /// 准确度不是很高或者压根就是错的。
        /// </summary>
        public static bool CheckIsTextFile(byte[] fileBytes)
        {
            // isTxt starts true, so an empty array counts as text; the loop stops at the first
            // zero byte and leaves isTxt false, e.g. {65, 0, 66} returns false after reading two
            // bytes.
            bool isTxt = true;
            try
            {
                for (int i = 0, length = fileBytes.Length; i < length && isTxt; i++)
                {
                    byte b = fileBytes[i];
                    isTxt = b != 0;
                }
                return isTxt;
            }
            catch (Exception ex)
            {
                // A null array throws on Length inside the try and ends here, so the message is
                // logged and false is returned.
                APPDebug.Log(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 将文件载入Byte数组中
        /// </summary>
        public static byte[] LoadFileToByteArray(string filePath)
        {
            byte[] fileData = null;
            // A missing file skips the block and returns null, the same result as a read failure,
            // so callers cannot tell the two apart.
            if (File.Exists(filePath))
            {
                // FileShare.ReadWrite lets the read succeed while another handle has the file open
                // for writing.
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read , FileShare.ReadWrite))

                {
                    BinaryReader br = new BinaryReader(fs);
                    try
                    {
                        //文件太长的话，应该要报错的---.net中 byte[]最大不能超过2GB
                        if (fs.Length > int.MaxValue)
                            return null;
                        // ReadBytes takes the whole length at once; the cast stays in range
                        // because longer files already returned null.
                        fileData = br.ReadBytes((int)fs.Length);
                    }
                    catch
                    {
                        // Any exception during the read gives null instead of propagating; the
                        // finally block still closes the reader and the stream.
                        return null;
                    }
                    finally
                    {
                        br.Close();
                        fs.Close();
                    }
                }
            }
            return fileData;
        }

        /// <summary>
        /// 默认读取文件为string字符串
        /// </summary>
        public static string LoadFileToDefaultString(string filePath)
        {
            var dataBytes = LoadFileToByteArray(filePath);
            if (dataBytes == null || dataBytes.Length == 0) return string.Empty;
            // Encoding.Default is the platform's default encoding, so the same bytes can decode
            // differently on different machines; LoadFileToUTF8String always decodes as UTF-8.
            return Encoding.Default.GetString(dataBytes);
        }

        /// <summary>
        /// 默认读取文件为string字符串
        /// </summary>
        public static string LoadFileToUTF8String(string filePath)
        {
            var dataBytes = LoadFileToByteArray(filePath);
            if (dataBytes == null || dataBytes.Length == 0) return string.Empty;
            return Encoding.UTF8.GetString(dataBytes);
        }

        /// <summary>
        /// 写入数组到指定文件（如存在则覆盖，不存在则新增）
        /// </summary>
        public static bool WriteByteArrayToNewFile(string filePath, byte[] fileData)
        {
            bool result = false;
            // A null array returns false without touching the disk; otherwise creation or write
            // errors propagate as exceptions, so true means the bytes were written.
            if (fileData != null)
            {
                String directory = Path.GetDirectoryName(filePath);
                // Directory.CreateDirectory creates every missing level (a bare file name has none);
                // an existing file is overwritten because of FileMode.Create.
                if (directory != "" && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    fs.Write(fileData, 0, fileData.Length);
                    fs.Close();
                }
                result = true;
            }
            return result;
        }


        /// <summary>
        /// 读取指定路径的文本文件
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>文本内容</returns>
        public static string ReadText(string path, Encoding encoding)
        {
            // A null encoding falls back to UTF-8; the reader can still switch encoding if the
            // file starts with a byte order mark.
            if (encoding == null) encoding = Encoding.UTF8;
            using (StreamReader sr = new StreamReader(path, encoding))
            {
                String line;
                string all = string.Empty;
                // Environment.NewLine is appended after every line, so the original line endings
                // are replaced and the result ends with a newline whenever the file has any line,
                // e.g. "a\nb" becomes "a" + NewLine + "b" + NewLine.
                while ((line = sr.ReadLine()) != null)
                    all += line + Environment.NewLine;
                sr.Close();
                return all;
            }
        }

        /// <summary>
        /// 读取指定路径开始部分程序集（注意：所有数字从0开始，所以startLine=0,表示读取从第1行开始）
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="startLine">开始行</param>
        /// <param name="linesCount">读取的行数</param>
        /// <param name="readedLinesCount">实际读取到的行数</param>
        /// <returns>文本内容</returns>
        public static string ReadText(string path, Encoding encoding, int startLine, int linesCount, out int readedLinesCount)
        {
            if (encoding == null) encoding = Encoding.UTF8;
            using (StreamReader sr = new StreamReader(path, encoding))
            {
                String line;
                string all = string.Empty;
                int maxLineNumber = startLine + linesCount - 1;//最大行
                int currentLine = 0;//当前行
                readedLinesCount = 0;

                while ((line = sr.ReadLine()) != null)
                {
                    if (currentLine >= startLine && currentLine <= maxLineNumber)
                    {
                        all += line + Environment.NewLine;
                        // readedLinesCount stays below linesCount when the file ends before
                        // maxLineNumber.
                        readedLinesCount++;
                    }
                    currentLine++;
                    // Breaking here means the rest of a large file is never read once the window
                    // is filled.
                    if (currentLine > maxLineNumber)
                    {
                        break;
                    }
                }

                sr.Close();
                return all;
            }
        }

        /// <summary>
        /// 写入指定文件路径字符串(覆盖原数据)
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="contents">要写入的内容</param>
        public static bool WriteAllText(string path, string contents)
        {
            try
            {
                // Encoding.UTF8 makes File.WriteAllText write a byte order mark before the text;
                // an existing file is replaced, and any failure is reported only as false.
                File.WriteAllText(path, contents, Encoding.UTF8);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 获取文件目录下所有文件路径
        /// </summary>
        /// <param name="directory">文件目录</param>
        /// <returns>文件路径列表</returns>
        public static List<string> GetFilePathsInDirectory(string directory)
        {
            // The root is converted to backslashes, lower-cased and given a trailing backslash,
            // because it is later removed from each FullName by plain string replacement to leave
            // a relative path.
            directory = directory.Replace("/", "\\").ToLower();
            if (!directory.EndsWith("\\")) directory += "\\";
            //把relationPath统一到\\

            DirectoryInfo rootDir = new DirectoryInfo(directory);
            DirectoryInfo[] rootSubDirs = rootDir.GetDirectories();

            // Subdirectories are walked depth-first with an explicit stack instead of recursion,
            // so paths come in discovery order, with the root's own files first.
            Stack<DirectoryInfo> stack = new Stack<DirectoryInfo>(rootSubDirs);

            List<string> filePaths = new List<string>();

            FileInfo[] rootFiles = rootDir.GetFiles();
            foreach (FileInfo rootFile in rootFiles)
            {
                // Example: root "d:/res" becomes "d:\res\", and "d:\res\img\x.png" becomes
                // "img\x.png".
                var relationPath = rootFile.FullName.Replace("/", "\\").Replace(directory, string.Empty);
                filePaths.Add(relationPath);
            }
            while (stack.Count > 0)
            {
                var dir = stack.Pop();
                var childDirs = dir.GetDirectories();
                if (childDirs != null && childDirs.Length > 0)
                {
                    for (int i = 0; i < childDirs.Length; i++)
                        stack.Push(childDirs[i]);
                }
                var files = dir.GetFiles();
                if (files != null && files.Length > 0)
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        FileInfo file = files[i];
                        var relationPath = file.FullName.Replace("/", "\\").Replace(directory, string.Empty);
                        filePaths.Add(relationPath);
                    }
                }
            }

            return filePaths;
        }

        /// <summary>
        /// 拷贝文件目录下所有文件到另一个目标目录
        /// </summary>
        /// <param name="directory">文件目录</param>
        public static bool CopyFilesInDirectory(string directory, string destinationDir, List<string> specialPaths = null)
        {
            // Both roots get backslashes and a trailing backslash so that directory + item and
            // destinationDir + item below form full paths.
            directory = directory.Replace("/", "\\");
            destinationDir = destinationDir.Replace("/", "\\");
            if (!directory.EndsWith("\\")) directory += "\\";
            if (!destinationDir.EndsWith("\\")) destinationDir += "\\";

            if (specialPaths != null && specialPaths.Count > 0)
            {
                for (int i = 0; i < specialPaths.Count; i++)
                {
                    // The caller's list is rewritten in place with backslashes, so the caller sees
                    // its entries changed after the call.
                    specialPaths[i] = specialPaths[i].Replace("/", "\\");
                }
            }
            var filePaths = GetFilePathsInDirectory(directory);
            for (int i = 0; i < filePaths.Count; i++)
            {
                var item = filePaths[i];
                var isSelected = false;
                if (specialPaths != null && specialPaths.Count > 0)
                {
                    for (int j = 0; j < specialPaths.Count; j++)
                    {
                        // Selection is a case-insensitive prefix match on the relative path, so
                        // "img" selects both "img\x.png" and "imgs\y.png" while "img\" selects
                        // only the first; a null or empty specialPaths selects every file.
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
                    var destinationPath = destinationDir + item;
                    var parentDir = Path.GetDirectoryName(destinationPath);
                    // Missing destination folders are created per file, which reproduces the
                    // source tree.
                    if (!Directory.Exists(parentDir)) Directory.CreateDirectory(parentDir);
                    // The true flag overwrites existing files; copy errors propagate, so true is
                    // returned only when every selected file was copied.
                    File.Copy(directory + item, destinationPath, true);
                }
            }
            return true;
        }

        /// <summary>
        /// 获取程序运行目录
        /// </summary>
        public static string GetProgramDirectory()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            if (!dir.EndsWith("\\")) dir += "\\";
            return dir;
        }

        public static T GetPersistObject<T>(string filePath)
        {
            try
            {
                // A missing file or a deserialization error is logged and gives default(T), the
                // same result as an empty file.
                var content = File.ReadAllText(filePath, Encoding.UTF8);
                if (!string.IsNullOrEmpty(content))
                {
                    return content.ToJsonObject<T>();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + ex.StackTrace);
                APPDebug.Log(ex.Message);
            }
            return default(T);
        }

        public static bool SavePersistObject<T>(string filePath, T obj)
        {
            try
            {
                // The object is serialized with ToJson and replaces any existing file;
                // GetPersistObject reads it back with the same UTF-8 encoding.
                var content = obj.ToJson();
                File.WriteAllText(filePath, content, Encoding.UTF8);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + ex.StackTrace);
                APPDebug.Log(ex.Message);
                return false;
            }
        }
    }
}
