/*
 * Builds request signatures and version checksums as lowercase hex, and encrypts or decrypts text
 * with AES under a key and IV that the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TaltaTix.Backend
{
    /// <summary>
    /// Request signing, checksums and the AES encryption of the local game-data cache (key and IV come from the server).
    /// </summary>
    public static class Encryption
    {
        /// <summary>HMAC-SHA256 (hex) of the sorted parameters "key=value&amp;..." keyed with the connection password.</summary>
        public static string GenerateRequestHash(SortedDictionary<string, object> parameters, string password)
        {
            // Joins the pairs in the dictionary's key order, e.g. {a=1, b=2} gives "a=1&b=2"; each
            // value is appended through its string form, so the server must build the same text to
            // get the same hash.
            var builder = new StringBuilder();
            foreach (var pair in parameters)
            {
                if (builder.Length > 0)
                {
                    builder.Append('&');
                }
                builder.Append(pair.Key).Append('=').Append(pair.Value);
            }

            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(password ?? string.Empty)))
            {
                return ToHex(hmac.ComputeHash(Encoding.UTF8.GetBytes(builder.ToString())));
            }
        }

        /// <summary>MD5 (hex) of the text, used to tell game-data versions apart.</summary>
        public static string CheckSum(string text)
        {
            using (var md5 = MD5.Create())
            {
                return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        public static byte[] FromBase64ToByte(string base64)
        {
            return Convert.FromBase64String(base64);
        }

        public static byte[] EncryptStringToBytes(string plainText, byte[] key, byte[] iv)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(key, iv))
            using (var output = new MemoryStream())
            {
                // The writer and crypto stream are disposed before ToArray so the final padded
                // block is flushed into output; reading output inside this block would miss it.
                using (var crypto = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
                using (var writer = new StreamWriter(crypto))
                {
                    writer.Write(plainText);
                }
                return output.ToArray();
            }
        }

        /// <summary>
        /// Needs the key and IV that EncryptStringToBytes was given; the writer and the reader both
        /// use their default text encoding, UTF-8.
        /// </summary>
        public static string DecryptStringFromBytes(byte[] cipherText, byte[] key, byte[] iv)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(key, iv))
            using (var input = new MemoryStream(cipherText))
            using (var crypto = new CryptoStream(input, decryptor, CryptoStreamMode.Read))
            using (var reader = new StreamReader(crypto))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Two lowercase hex digits per byte, e.g. byte 10 gives "0a", so the 32-byte HMAC becomes
        /// 64 characters and the 16-byte MD5 becomes 32.
        /// </summary>
        private static string ToHex(byte[] bytes)
        {
            var builder = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }
    }
}
