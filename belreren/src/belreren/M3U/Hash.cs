/*
 * Turns strings into hex digests with MD5, SHA-1 or SHA-256, and builds random strings from a
 * given alphabet. The three public hash methods share one path: reject empty input, hash the UTF-8
 * bytes in GetHash, render them as text through ComputeHash and HexDigest, and optionally keep
 * only a prefix. The ch argument is the letter used for nibble value 10, so 'a' gives lowercase
 * hex and 'A' uppercase. Any failure along the way yields the caller's defaultValue.
 */
using libmpv.Extensions;
using System;
using System.Security.Cryptography;
using System.Text;

namespace belreren.M3U
{
    public class Hash
    {
        private enum HashType
        {
            Md5,
            Sha1,
            Sha256
        }

        private static readonly Random Random = new Random();

        /// <summary>
        /// Picks each of the size characters independently from chars using the shared Random. A
        /// size of 0 gives an empty string, while an empty chars throws once a character is needed,
        /// because Next(0) returns index 0.
        /// </summary>
        public static string RandomGenerator(int size, string chars)
        {
            var buffer = new char[size];
            for (var i = 0; i < buffer.Length; i++)
            {
                buffer[i] = chars[Random.Next(chars.Length)];
            }
            return new string(buffer);
        }

        public static string Md5Hash(string value, int length, char ch, string defaultValue)
        {
            if (value.IsEmpty()) return defaultValue;
            var hash = ComputeHash(value, ch, HashType.Md5);
            if (hash == null)
                return defaultValue;

            // Digests are 32, 40 or 64 hex chars for MD5, SHA-1 and SHA-256. For example, length 8
            // keeps the first 8 chars, while 0 or less keeps the whole digest.
            return length > 0
                ? hash.UnsafeSubstring(0, length)
                : hash;
        }

        public static string Sha1Hash(string value, int length, char ch, string defaultValue)
        {
            if (value.IsEmpty()) return defaultValue;
            var hash = ComputeHash(value, ch, HashType.Sha1);
            if (hash == null)
                return defaultValue;

            return length > 0
                ? hash.UnsafeSubstring(0, length)
                : hash;
        }

        public static string Sha256Hash(string value, int length, char ch, string defaultValue)
        {
            if (value.IsEmpty()) return defaultValue;
            var hash = ComputeHash(value, ch, HashType.Sha256);
            if (hash == null)
                return defaultValue;

            return length > 0
                ? hash.UnsafeSubstring(0, length)
                : hash;
        }

        private static byte[] GetHash(string input, HashType hash)
        {
            var bytes = Encoding.UTF8.GetBytes(input);
            byte[] result;
            switch (hash)
            {
                case HashType.Md5:
                    using (var md5 = MD5.Create())
                    {
                        result = md5.ComputeHash(bytes);
                    }
                    break;

                case HashType.Sha1:
                    using (var sha1 = SHA1.Create())
                    {
                        result = sha1.ComputeHash(bytes);
                    }
                    break;

                case HashType.Sha256:
                    using (var sha256 = SHA256.Create())
                    {
                        result = sha256.ComputeHash(bytes);
                    }
                    break;

                default:
                    result = bytes;
                    break;
            }

            return result;
        }

        private static string ComputeHash(string input, char ch, HashType hashType)
        {
            try
            {
                var bytes = GetHash(input, hashType);
                return HexDigest(bytes, 0, bytes.Length, ch);
            }
            catch
            {
                // Null signals failure to the public methods, which turn it into defaultValue.
                return null;
            }
        }

        /// <summary>
        /// Writes two chars per byte, high nibble first, reading count bytes from startIndex; that
        /// range must lie inside bytes. Example: byte 0xAF gives "af" with ch 'a' and "AF" with ch
        /// 'A'.
        /// </summary>
        public static string HexDigest(byte[] bytes, int startIndex, int count, char ch)
        {
            var length = count * 2;
            var chars = new char[length];
            var index = startIndex;
            var pos = 0;
            while (pos < length)
            {
                var b = bytes[index++];
                chars[pos] = IntToHex((b >> 4) & 15, ch);
                chars[pos + 1] = IntToHex(b & 15, ch);
                pos += 2;
            }
            return new string(chars, 0, pos);
        }

        /// <summary>
        /// Expects n from 0 to 15: 0-9 map to '0'-'9', and 10-15 count up from ch, so ch 'a' with n
        /// 12 gives 'c'.
        /// </summary>
        private static char IntToHex(int n, int ch)
        {
            if (n <= 9)
                return (char)(n + '0');

            return (char)(n - 10 + ch);
        }
    }
}
