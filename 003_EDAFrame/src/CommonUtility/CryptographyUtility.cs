using System;
using System.Security.Cryptography;
using System.Text;

namespace CommonUtility
{
    public class CryptographyUtility
    {
        /// <summary>
        /// The key text is taken as it is in enc (24 characters for a three-key 3DES); a null iv is
        /// fine in ECB. Padding is PKCS7.
        /// </summary>
        public static byte[] TripleDesEncrypt(string key, string iv, byte[] data, Encoding enc, CipherMode mode)
        {
            using (TripleDESCryptoServiceProvider des = CreateTripleDes(key, iv, enc, mode))
            using (ICryptoTransform transform = des.CreateEncryptor())
            {
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }

        /// <summary>
        /// ECB by default, which reverses the ECB encrypt calls.
        /// </summary>
        public static byte[] TripleDesDecrypt(string key, string iv, byte[] data, Encoding enc, CipherMode mode = CipherMode.ECB)
        {
            using (TripleDESCryptoServiceProvider des = CreateTripleDes(key, iv, enc, mode))
            using (ICryptoTransform transform = des.CreateDecryptor())
            {
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }

        private static TripleDESCryptoServiceProvider CreateTripleDes(string key, string iv, Encoding enc, CipherMode mode)
        {
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            des.Key = enc.GetBytes(key);
            if (iv != null)
            {
                des.IV = enc.GetBytes(iv);
            }
            des.Mode = mode;
            des.Padding = PaddingMode.PKCS7;
            return des;
        }

        /// <summary>
        /// RSA public-key encryption (PKCS#1 v1.5) of the UTF-8 text. modulus and exponent are the
        /// Base64 text of their big-endian bytes, as InitSession sends them.
        /// </summary>
        public static byte[] RsaEncryptByParameters(string plain, string modulus, string exponent)
        {
            RSAParameters parameters = new RSAParameters();
            parameters.Modulus = Convert.FromBase64String(modulus);
            parameters.Exponent = Convert.FromBase64String(exponent);
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(parameters);
                return rsa.Encrypt(Encoding.UTF8.GetBytes(plain), false);
            }
        }
    }
}
