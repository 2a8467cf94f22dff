// Stand-in for Quatevia.Outils.Crypto.RijndaelSimple (the maker's library is not available).
// Format read by decrypterChaine:
//   text      = Base64( IV (16 bytes) || AES-256-CBC ciphertext, PKCS7 padding )
//   key       = SHA-256 of the key string's UTF-8 bytes (32 bytes)
//   plaintext = UTF-8 text
// Whitespace around or inside the Base64 text (line breaks) is ignored.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Quatevia.Outils.Crypto
{
    public class RijndaelSimple
    {
        public string decrypterChaine(string cle, string chaineChiffree)
        {
            byte[] data = Convert.FromBase64String(chaineChiffree.Trim());
            using (var sha = SHA256.Create())
            using (var aes = Aes.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(cle));
                byte[] iv = new byte[16];
                Array.Copy(data, iv, 16);
                aes.IV = iv;
                using (var dec = aes.CreateDecryptor())
                {
                    byte[] plain = dec.TransformFinalBlock(data, 16, data.Length - 16);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
