using GatewayCommon.Helper;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GatewayCommon.Utility
{
    /// <summary>
    /// AES-256 (CBC) over UTF-8 text. A cipher is the random IV followed by the encrypted bytes.
    /// An empty key and the key names written in the code all stand for the built-in key, so what
    /// one caller encrypts with its key name, another reads back with "" or its own name.
    /// </summary>
    public static class Encryption
    {
        private const string DefaultKey = "OBGateway-7c1e5a0b-Settings-Key";
        private static readonly string[] BuiltInKeyNames = { "ENCRYPTION_KEY_PLACEHOLDER", "CAPTURE_SYMMETRIC_KEY_PLACEHOLDER", "<api-key-encryption-key>" };

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            string effectiveKey = string.IsNullOrEmpty(key) || BuiltInKeyNames.Contains(key) ? DefaultKey : key;
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(effectiveKey));
            }
            return aes;
        }

        public static byte[] Encrypt(string plainText, string key)
        {
            using (Aes aes = CreateAes(key))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                return aes.IV.Concat(encryptor.TransformFinalBlock(plain, 0, plain.Length)).ToArray();
            }
        }

        /// <summary>
        /// Throws when the value is not a cipher made with this key.
        /// </summary>
        public static string Decrypt(string base64Cipher, string key)
        {
            byte[] cipher = Convert.FromBase64String(base64Cipher);
            using (Aes aes = CreateAes(key))
            {
                aes.IV = cipher.Take(16).ToArray();
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(cipher, 16, cipher.Length - 16);
                    return new UTF8Encoding(false, true).GetString(plain);
                }
            }
        }

        /// <summary>
        /// The configuration usually holds the key already decrypted: a value that is not a cipher
        /// is returned as it is.
        /// </summary>
        public static string DecryptApiKey(string value, string key)
        {
            try
            {
                return string.IsNullOrEmpty(value) ? value : Decrypt(value, key);
            }
            catch (Exception)
            {
                return value;
            }
        }

        /// <summary>
        /// Lower-case hex SHA-256 of the file content, logged with the file name.
        /// </summary>
        public static string LogSHA256HashFromFile(string filePath)
        {
            using (SHA256 sha = SHA256.Create())
            using (FileStream stream = File.OpenRead(filePath))
            {
                string hash = string.Concat(sha.ComputeHash(stream).Select(b => b.ToString("x2")));
                LogManager.Debug($"SHA-256 of {filePath} : {hash}", typeof(Encryption));
                return hash;
            }
        }
    }
}
