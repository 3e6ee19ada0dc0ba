/*
 * Encrypts and decrypts bytes with AES under a key hashed to 256 bits. Encrypt writes the random
 * IV that Aes.Create made ahead of the ciphertext, and Decrypt reads it back from the front, so
 * bytes from Encrypt decrypt with the same key and no stored IV.
 */
using System.IO;
using System.Security.Cryptography;

namespace Daldevel.Utils
{
    /// <summary>
    /// AES encryption under a key of any length (hashed to 256 bits); the random initialization
    /// vector leads the encrypted bytes.
    /// </summary>
    public static class CryptoUtils
    {
        public static byte[] Decrypt(byte[] data, byte[] key)
        {
            using (Aes aes = Create(key))
            {
                // BlockSize is in bits (128 for AES), so the IV is the first 16 bytes; data
                // shorter than that makes Array.Copy throw.
                byte[] iv = new byte[aes.BlockSize / 8];
                System.Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    // Only the bytes after the IV are decrypted. Under the default CBC mode and
                    // PKCS7 padding, a wrong key or altered bytes most often fail the padding
                    // check and throw.
                    return decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                }
            }
        }

        public static byte[] Encrypt(byte[] data, byte[] key)
        {
            using (Aes aes = Create(key))
            using (var output = new MemoryStream())
            {
                // The IV stays as Aes.Create made it and only the key is replaced, so equal inputs
                // encrypt differently each call. For example, 20 bytes of data pad to 32, giving
                // 16 + 32 = 48 bytes of output.
                output.Write(aes.IV, 0, aes.IV.Length);
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] encrypted = encryptor.TransformFinalBlock(data, 0, data.Length);
                    output.Write(encrypted, 0, encrypted.Length);
                }

                return output.ToArray();
            }
        }

        private static Aes Create(byte[] key)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                // SHA-256 gives 32 bytes whatever the key's length, which selects AES-256.
                aes.Key = sha.ComputeHash(key);
            }

            return aes;
        }
    }
}
