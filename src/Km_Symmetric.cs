/*
 * Encrypts and decrypts strings with AES, deriving both the key and the IV from the passphrase, so
 * the same passphrase and plaintext always give the same Base64 text. Encrypt and Decrypt each
 * build a fresh Aes through Create and dispose it when done.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace midevel
{
    /// <summary>
    /// 对称加解密（AES，密钥由 key 派生），密文为 Base64，可写入 INI
    /// </summary>
    public static class Km_Symmetric
    {
        private static Aes Create(string key)
        {
            Aes aes = Aes.Create();
            // The SHA-256 digest is 32 bytes, which gives a 256-bit key. The MD5 digest is 16
            // bytes, matching the 16-byte IV that AES requires.
            using (SHA256 sha = SHA256.Create())
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            using (MD5 md5 = MD5.Create())
                aes.IV = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
            return aes;
        }

        public static string Encrypt(string plain, string key)
        {
            using (Aes aes = Create(key))
            using (ICryptoTransform enc = aes.CreateEncryptor())
            {
                // Null plaintext is treated as empty, which still encrypts to one padded block.
                byte[] data = Encoding.UTF8.GetBytes(plain ?? "");
                return Convert.ToBase64String(enc.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string Decrypt(string cipher, string key)
        {
            using (Aes aes = Create(key))
            using (ICryptoTransform dec = aes.CreateDecryptor())
            {
                // Invalid Base64 throws FormatException; a wrong key or altered text usually
                // throws on bad padding.
                byte[] data = Convert.FromBase64String(cipher ?? "");
                return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
