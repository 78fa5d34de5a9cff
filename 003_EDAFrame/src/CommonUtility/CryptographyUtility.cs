using System;
using System.Security.Cryptography;
using System.Text;

namespace CommonUtility
{
    public class CryptographyUtility
    {
        /// <summary>
        /// The key text is taken as it is in enc (24 characters for a three-key 3DES); iv is not
        /// used. Padding is PKCS7.
        /// </summary>
        public static byte[] TripleDesEncrypt(string key, string iv, byte[] data, Encoding enc, CipherMode mode)
        {
            using (TripleDESCryptoServiceProvider des = CreateTripleDes(key, enc, mode))
            using (ICryptoTransform transform = des.CreateEncryptor())
            {
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }

        /// <summary>
        /// ECB, which reverses the ECB encrypt calls; iv is not used.
        /// </summary>
        public static byte[] TripleDesDecrypt(string key, string iv, byte[] data, Encoding enc)
        {
            using (TripleDESCryptoServiceProvider des = CreateTripleDes(key, enc, CipherMode.ECB))
            using (ICryptoTransform transform = des.CreateDecryptor())
            {
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }

        private static TripleDESCryptoServiceProvider CreateTripleDes(string key, Encoding enc, CipherMode mode)
        {
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            des.Key = enc.GetBytes(key);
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
