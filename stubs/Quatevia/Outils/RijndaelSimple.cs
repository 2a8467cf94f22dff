// Stand-in for Quatevia.Outils.Crypto.RijndaelSimple (the maker's library is not available).
// Format read by decrypterChaine (the one SecurityUtilsQuatevia.DecryptString_AES reads):
//   text      = Base64( IV (16 bytes) || AES-256-CBC ciphertext, PKCS7 padding )
//   key       = SHA-256 of the key string's UTF-8 bytes (32 bytes)
//   plaintext = UTF-8 text
// Whitespace around or inside the Base64 text (line breaks) is ignored.
using Quatevia.Security.Cryptography;

namespace Quatevia.Outils.Crypto
{
    public class RijndaelSimple
    {
        public string decrypterChaine(string cle, string chaineChiffree)
        {
            return SecurityUtilsQuatevia.DecryptString_AES(chaineChiffree.Trim(), cle);
        }
    }
}
