/*
 * Encrypts text with DES in the provider's default CBC mode with PKCS7 padding.
 * CreateDefaultDesEncryptor builds the transform from the EncryptionKey constant and a fixed
 * vector; Encrypt takes any ICryptoTransform, streams the UTF-8 bytes through it and returns
 * Base64.
 */
using System;
using System.Data.Linq.Mapping;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace ValsaVex
{
    public class SecurityTool
    {
        public const string EncryptionKey = "ENCRYPTION_KEY";

        /// <summary>
        /// Creates the default encrypter.
        /// </summary>
        /// <returns>The default encrypter.</returns>
        public static ICryptoTransform CreateDefaultDesEncryptor()
        {
            // DES needs exactly 8 key bytes, so the constant must have at least eight one-byte
            // characters.
            byte[] key = Encoding.UTF8.GetBytes(EncryptionKey.Substring(0, 8));
            byte[] vector = new byte[] { 0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef };

            var desCryptoProvider = new DESCryptoServiceProvider();

            return desCryptoProvider.CreateEncryptor(key, vector);
        }

        /// <summary>
        /// Encrypts the specified text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="encryptor">The encryptor.</param>
        /// <returns>The encrypted text.</returns>
        public static string Encrypt(string text, ICryptoTransform encryptor)
        {
            var buffer = Encoding.UTF8.GetBytes(text);
            var rawMemory = new MemoryStream();

            var encrptedStream = new CryptoStream(
                rawMemory,
                encryptor,
                CryptoStreamMode.Write);

            encrptedStream.Write(buffer, 0, buffer.Length);

            // Writes the padded final block; without it the output would lack its last block.
            encrptedStream.FlushFinalBlock();

            return Convert.ToBase64String(rawMemory.ToArray());
        }
    }
}
