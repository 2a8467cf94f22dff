// Stand-in for Quatevia.Security.Cryptography.SecurityUtilsQuatevia (the maker's library is not available).
// AES: Base64( IV (16 bytes) || AES-256-CBC ciphertext ), key = SHA-256 of the key string, as RijndaelSimple reads.
// SHA-256: lower-case hex of the UTF-8 bytes.
// RSA: Base64 of RSA-OAEP (SHA-1) over the UTF-8 bytes, with the public key below; only the stand-in
// service stubs/DruidesService holds the private half.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Quatevia.Security.Cryptography
{
    public static class SecurityUtilsQuatevia
    {
        private const string RsaPublicKey = "<RSAKeyValue><Modulus>iC0ctXKX13jfhObJVoJnSvLyTxly1/Ftbjoni7HedpjsvFLljysxsAW1AGmEh3PdFoBZE3diy15ysV0qCNlLzLpBiOl3Eq8lZmHmQVLvVEWDLQhzJDnYdvqDNOLAT5t/IlV6GGlItz55yLpApwooeovTNNcKRgTc7ZKkX5r8wDJmIoUsl67LzwvgMjnJZXlrmJ8bn7EeUhgXa8A80LR8y7B6KdZhRoL3Ad4EnMsr62kXpwY9puf4DBO0zaUPyETfdYkZtWZkpV7+eXRMiv/7MHQUoeEFtOk9XcWve9jQgMGEBam1ZA5uarjmHKEBhrGwU3HkQG862u9XIlANTCJYAw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        public static string AesKeyString { get; set; }

        public static string EncryptString_AES(string plain)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key(AesKeyString);
                aes.GenerateIV();
                byte[] data = Encoding.UTF8.GetBytes(plain);
                using (var enc = aes.CreateEncryptor())
                    return Convert.ToBase64String(aes.IV.Concat(enc.TransformFinalBlock(data, 0, data.Length)).ToArray());
            }
        }

        public static string DecryptString_AES(string cipher, string key)
        {
            byte[] data = Convert.FromBase64String(cipher);
            using (var aes = Aes.Create())
            {
                aes.Key = Key(key);
                aes.IV = data.Take(16).ToArray();
                using (var dec = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 16, data.Length - 16));
            }
        }

        public static string HashString_SHA256(string text)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        public static string EncryptString_RSA(string plain)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(RsaPublicKey);
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(plain), true));
            }
        }

        private static byte[] Key(string key)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes(key));
        }
    }
}
