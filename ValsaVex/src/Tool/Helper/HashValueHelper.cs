/*
 * Produces and checks salted hashes stored as one Base64 string holding the hash bytes first and
 * then the salt bytes. ObtainHashValueText makes a new random salt unless one is passed in.
 * CheckHashValueText splits a stored value into hash and salt using the algorithm's hash size,
 * then reruns ObtainHashValueText with that salt. The two methods must therefore agree on the byte
 * layout and on each algorithm's size.
 */
using System;
using System.Text;
using ValsaVex.Tool.GlobalEnumeration;
using System.Security.Cryptography;

namespace ValsaVex.Tool.Helper
{
    public static class HashValueHelper
    {
        public static string ObtainHashValueText(string plainText, GlobalEnumeration.HashAlgorithm hashAlgorithm, byte[] saltBytes = null)
        {
            byte[] plainTextBytes;
            byte[] plainTextWithSaltBytes;
            System.Security.Cryptography.HashAlgorithm hash;
            byte[] hasbBytes;
            byte[] hashWithSalt;

            if (saltBytes == null)
            {
                int saltMinSize = 4;
                int saltmMaxSize = 8;
                // Random.Next excludes its upper bound, so the salt is 4 to 7 bytes long, filled
                // with non-zero random bytes.
                saltBytes = new byte[new Random().Next(saltMinSize, saltmMaxSize)];
                RNGCryptoServiceProvider hashnewbytes = new RNGCryptoServiceProvider();
                hashnewbytes.GetNonZeroBytes(saltBytes);
            }

            plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            plainTextWithSaltBytes = new byte[plainTextBytes.Length + saltBytes.Length];
            for (int i = 0; i < plainTextBytes.Length; i++)
                plainTextWithSaltBytes[i] = plainTextBytes[i];
            for (int i = 0; i < saltBytes.Length; i++)
                plainTextWithSaltBytes[plainTextBytes.Length + i] = saltBytes[i];

            switch (hashAlgorithm)
            {
                case GlobalEnumeration.HashAlgorithm.SHA384:
                    hash = new SHA384Managed();
                    break;
                case GlobalEnumeration.HashAlgorithm.SHA512:
                    hash = new SHA512Managed();
                    break;
                // Any algorithm other than SHA384 or SHA512 uses MD5, whose 16-byte hash matches
                // the 128-bit default in CheckHashValueText.
                default:
                    hash = new MD5CryptoServiceProvider();
                    break;
            }

            hasbBytes = hash.ComputeHash(plainTextWithSaltBytes);

            hashWithSalt = new byte[hasbBytes.Length + saltBytes.Length];
            for (int i = 0; i < hasbBytes.Length; i++)
                hashWithSalt[i] = hasbBytes[i];
            for (int i = 0; i < saltBytes.Length; i++)
                hashWithSalt[hasbBytes.Length + i] = saltBytes[i];

            // For example, SHA512 gives 64 hash bytes, and with a 5-byte salt that makes 69 bytes,
            // encoded as 92 Base64 characters.
            return Convert.ToBase64String(hashWithSalt);

        }

        public static bool CheckHashValueText(string plainText, GlobalEnumeration.HashAlgorithm hashAlgorithm, string hashValue)
        {
            byte[] hashWithSaltBytes = Convert.FromBase64String(hashValue);

            int hashSizeInBits;
            switch (hashAlgorithm)
            {
                case GlobalEnumeration.HashAlgorithm.SHA384:
                    hashSizeInBits = 384;
                    break;
                case GlobalEnumeration.HashAlgorithm.SHA512:
                    hashSizeInBits = 512;
                    break;
                default:
                    hashSizeInBits = 128;
                    break;
            }

            // A stored value must be checked with the algorithm it was made with; any other one
            // splits the bytes at the wrong place and the comparison fails.
            int hashSizeInBytes = hashSizeInBits / 8;

            if (hashWithSaltBytes.Length < hashSizeInBytes)
                return false;

            // A value exactly one hash long yields an empty, non-null salt, so the rehash adds no
            // salt rather than generating a new one.
            byte[] saltBytes = new byte[hashWithSaltBytes.Length - hashSizeInBytes];
            for (int i = 0; i < saltBytes.Length; i++)
                saltBytes[i] = hashWithSaltBytes[hashSizeInBytes + i];

            string expectedHashOfTestString = ObtainHashValueText(plainText, hashAlgorithm, saltBytes);

            return hashValue == expectedHashOfTestString;
        }
    }
}
