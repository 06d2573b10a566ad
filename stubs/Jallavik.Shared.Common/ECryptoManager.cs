// Stand-in for the maker's shared library (outside code, not part of this project): only
// ECryptoManager.DecryptString, which MSCRMAuth calls for a password stored encrypted.
// The cipher text is "$" followed by Base64 of salt (16 bytes), IV (16 bytes) and the AES-256-CBC
// cipher of the UTF-8 text; the key is derived from the phrase and the salt with PBKDF2 (SHA-1,
// 10000 rounds).
using System;
using System.Security.Cryptography;
using System.Text;

namespace Jallavik.Shared.Common.Crypto
{
    public static class ECryptoManager
    {
        public static string DecryptString(string sCipher, string sPhrase)
        {
            byte[] data = Convert.FromBase64String(sCipher.TrimStart('$'));
            using (Rfc2898DeriveBytes keyBytes = new Rfc2898DeriveBytes(sPhrase, Copy(data, 0, 16), 10000))
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(keyBytes.GetBytes(32), Copy(data, 16, 16)))
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 32, data.Length - 32));
            }
        }

        private static byte[] Copy(byte[] data, int iStart, int iLength)
        {
            byte[] result = new byte[iLength];
            Array.Copy(data, iStart, result, 0, iLength);
            return result;
        }
    }
}
