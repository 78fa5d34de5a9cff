using System.IO;

namespace CommonUtility
{
    public class FileHelper
    {
        public static bool IsExistFile(string filePath)
        {
            return File.Exists(filePath);
        }

        /// <summary>
        /// A missing file is not an error.
        /// </summary>
        public static void DeleteFile(string filePath)
        {
            File.Delete(filePath);
        }
    }
}
