// Stand-in for the host library of namespace MercatorCryptorEngine: not the project's code (see README).
using System;
using System.Security.Cryptography;
using System.Text;

namespace MercatorCryptorEngine
{
    public static class CryptorEngine
    {
        public static string SecurityKey { get; set; }

        private static ICryptoTransform Transform(bool useHashing, bool encrypt)
        {
            byte[] key = Encoding.UTF8.GetBytes(SecurityKey);
            if (useHashing)
                using (var md5 = MD5.Create())
                    key = md5.ComputeHash(key);
            var des = TripleDES.Create();
            des.Key = key;
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;
            return encrypt ? des.CreateEncryptor() : des.CreateDecryptor();
        }

        public static string Encrypt(string text, bool useHashing)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(Transform(useHashing, true).TransformFinalBlock(data, 0, data.Length));
        }

        public static string Decrypt(string text, bool useHashing)
        {
            byte[] data = Convert.FromBase64String(text);
            return Encoding.UTF8.GetString(Transform(useHashing, false).TransformFinalBlock(data, 0, data.Length));
        }
    }
}
