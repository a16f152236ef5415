using System;
using System.Security.Cryptography;
using System.Text;

namespace FortressDesktop.Utils
{
    /// <summary>
    /// Decrypts text stored encrypted in the settings, such as the proxy password. The cipher text
    /// is Base64 of a 16-byte salt, a 16-byte IV and the AES-256-CBC bytes; the key is derived from
    /// the passphrase and the salt with PBKDF2 (1000 iterations).
    /// </summary>
    public class StringCipher
    {
        private const int SaltSize = 16;
        private const int IvSize = 16;
        private const int DerivationIterations = 1000;

        public static string Decrypt(string cipherText, string passPhrase)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            byte[] salt = new byte[SaltSize];
            byte[] iv = new byte[IvSize];
            Buffer.BlockCopy(cipherBytes, 0, salt, 0, SaltSize);
            Buffer.BlockCopy(cipherBytes, SaltSize, iv, 0, IvSize);

            using (Rfc2898DeriveBytes password = new Rfc2898DeriveBytes(passPhrase, salt, DerivationIterations))
            using (Aes aes = Aes.Create())
            {
                aes.Key = password.GetBytes(32);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plainBytes = decryptor.TransformFinalBlock(cipherBytes, SaltSize + IvSize, cipherBytes.Length - SaltSize - IvSize);
                    return Encoding.UTF8.GetString(plainBytes);
                }
            }
        }
    }
}
