using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace CommonUtility.Extension
{
    public static class Extensions
    {
        public static string ToJson(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T ToJsonObject<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// MD5 of the UTF-8 bytes as 32 lowercase hex digits.
        /// </summary>
        public static string HashToMD5Hex(this string str)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(str)))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Null or text that is not an integer gives defaultValue.
        /// </summary>
        public static int ToInt32(this string str, int defaultValue = 0)
        {
            int value;
            return int.TryParse(str, out value) ? value : defaultValue;
        }

        /// <summary>
        /// URL-encodes the value (UTF-8) so non-ASCII and control characters can travel in a
        /// header (null stays null); the service URL-encodes its ResultMessage header the same way.
        /// </summary>
        public static string HeaderEscape(this string str)
        {
            return HttpUtility.UrlEncode(str);
        }

        public static bool IsNullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }

        public static bool EqualsIgnoreCase(this string str, string other)
        {
            return string.Equals(str, other, StringComparison.OrdinalIgnoreCase);
        }
    }
}
