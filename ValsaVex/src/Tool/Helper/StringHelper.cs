using System.Security.Cryptography;
using System.Text;

namespace ValsaVex.Tool.Helper
{
    /// <summary>
    /// Text encryption keyed by a pass phrase, as stored for the super users in ByPass.Password.
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// DES with the first eight bytes of the pass phrase (zero padded) as its key, and
        /// SecurityTool's vector; the result is Base64.
        /// </summary>
        public static string Encrypt(string text, string passPhrase)
        {
            byte[] key = new byte[8];
            byte[] phrase = Encoding.UTF8.GetBytes(passPhrase);
            System.Array.Copy(phrase, key, System.Math.Min(phrase.Length, key.Length));
            byte[] vector = new byte[] { 0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef };

            using (var des = new DESCryptoServiceProvider())
            {
                return SecurityTool.Encrypt(text, des.CreateEncryptor(key, vector));
            }
        }
    }
}
