using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace libmpv.Extensions
{
    public static class StringExtensions
    {
        public const string Empty = "";

        /// <summary>Characters Windows does not allow in a file name, besides the control characters.</summary>
        private static readonly char[] InvalidFileNameChars = { '"', '<', '>', '|', ':', '*', '?', '\\', '/' };

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsEmpty(this string value) => string.IsNullOrEmpty(value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsNotEmpty(this string value) => !string.IsNullOrEmpty(value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        /// <summary>Returns the fallback when the value is null or empty.</summary>
        public static string IfEmpty(this string value, string fallback) => value.IsEmpty() ? fallback : value;

        /// <summary>Trims white space, or the given characters; null and "" come back as they are.</summary>
        public static string TrimFast(this string value, params char[] chars) => value.IsEmpty() ? value : value.Trim(chars);

        public static string FastReplace(this string value, string oldValue, string newValue) => value.Replace(oldValue, newValue, StringComparison.Ordinal);

        public static string FastConcat(params string[] values) => string.Concat(values);

        public static bool EqualsFast(this string value, string other) => string.Equals(value, other, StringComparison.Ordinal);

        public static string UnsafeSubstring(this string value, int startIndex, int length) => value.Substring(startIndex, length);

        public static string FastToUpper(this string value) => value.ToUpperInvariant();

        public static string FastToLower(this string value) => value.ToLowerInvariant();

        public static bool FastContains(this string value, string text) => value.Contains(text, StringComparison.Ordinal);

        public static int FastIndexOfString(this string value, string text) => value?.IndexOf(text, StringComparison.Ordinal) ?? -1;

        public static int FastIndexOfIgnoreCase(this string value, string text) => value?.IndexOf(text, StringComparison.OrdinalIgnoreCase) ?? -1;

        public static int IndexOfQuick(this string value, char ch) => value.IndexOf(ch);

        public static bool StartsWithQuick(this string value, string text) => value != null && value.StartsWith(text, StringComparison.Ordinal);

        /// <summary>Index of the first of the texts, in their order, that the value contains; -1 when none is found.</summary>
        public static int IndexOfAnyArray(this string value, string[] texts) => IndexOfAnyArray(value, texts, StringComparison.Ordinal);

        public static int IndexOfAnyArrayInsensitive(this string value, string[] texts) => IndexOfAnyArray(value, texts, StringComparison.OrdinalIgnoreCase);

        private static int IndexOfAnyArray(string value, string[] texts, StringComparison comparison)
        {
            if (value.IsEmpty())
                return -1;

            foreach (var text in texts)
            {
                var index = value.IndexOf(text, comparison);
                if (index != -1)
                    return index;
            }
            return -1;
        }

        /// <summary>ASCII digits only: the number parsers turn each digit into c - '0'.</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsDigit(this char ch) => char.IsAsciiDigit(ch);

        /// <summary>True when the value is not empty and every character is a digit.</summary>
        public static bool IsDigit(this string value)
        {
            if (value.IsEmpty())
                return false;

            foreach (var ch in value)
            {
                if (!ch.IsDigit())
                    return false;
            }
            return true;
        }

        public static bool IsHttp(this string value) =>
            value != null && (value.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || value.StartsWith("https://", StringComparison.OrdinalIgnoreCase));

        /// <summary>Decodes Base64 text to a UTF-8 string; false when the value is empty or not Base64.</summary>
        public static bool TryGetFromBase64String(this string value, out string result)
        {
            result = null;
            if (value.IsEmpty())
                return false;

            var bytes = new byte[value.Length * 3 / 4];
            if (!Convert.TryFromBase64String(value, bytes, out var written))
                return false;

            result = Encoding.UTF8.GetString(bytes, 0, written);
            return true;
        }

        public static string SafeFileName(this string path) => path.IsEmpty() ? Empty : Path.GetFileName(path);

        public static string SafeExtension(this string path) => path.IsEmpty() ? Empty : Path.GetExtension(path);

        public static string SafeNameWithoutExtension(this string path) => path.IsEmpty() ? Empty : Path.GetFileNameWithoutExtension(path);

        public static string GetFileName(this string path) => Path.GetFileName(path);

        /// <summary>Replaces every character that a Windows file name cannot hold.</summary>
        public static string GetSafeFileName(this string name, char replacement)
        {
            if (name.IsEmpty())
                return name;

            var chars = name.ToCharArray();
            for (var i = 0; i < chars.Length; i++)
            {
                if (chars[i] < ' ' || Array.IndexOf(InvalidFileNameChars, chars[i]) != -1)
                    chars[i] = replacement;
            }
            return new string(chars);
        }

        /// <summary>
        /// Path of fileName in subDir under the program's folder; with create the folder is made
        /// when missing.
        /// </summary>
        public static string CreateSubDirFile(this string subDir, string fileName, bool create)
        {
            var directory = Path.Combine(AppContext.BaseDirectory, subDir);
            if (create)
                Directory.CreateDirectory(directory);
            return Path.Combine(directory, fileName);
        }
    }
}
