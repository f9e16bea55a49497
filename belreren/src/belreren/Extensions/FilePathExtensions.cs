/*
 * Extension helpers on path strings: check that a name is only letters and dots, build a
 * timestamped capture path inside a folder created when absent, and delete, copy or rename files
 * only when the source exists. Each file helper checks existence first, so a missing source is
 * skipped rather than raising an error.
 */
using System;
using libmpv.Extensions;
using System.IO;
using System.Text.RegularExpressions;

namespace belreren.Extensions
{
    public static class FilePathExtensions
    {
        /// <summary>
        /// Needs two or more ASCII letters or dots and nothing else, so "png" passes but "p" and
        /// "mp4" fail.
        /// </summary>
        private static readonly Regex RegexValidatePath = new Regex(@"^[a-zA-Z\.]{2,}$", RegexOptions.Compiled | RegexOptions.Singleline);

        public static bool ValidatePath(this string path)
        {
            return !path.IsEmpty() && RegexValidatePath.IsMatch(path);
        }

        public static string GetCaptureFilePath(this string folderPath, string prefix, string extension)
        {
            var now = DateTime.UtcNow;
            // Parts are not zero-padded, so month 3 becomes "3" rather than "03".
            var fileName = $"{now.Year}-{now.Month}-{now.Day}-{now.Hour}-{now.Minute}-{now.Second}-{now.Millisecond}";
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            var path = Path.Combine(folderPath, StringExtensions.FastConcat(prefix, "-", fileName, extension));
            // A file already at this path is deleted, so the caller always gets a free path.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            return path;
        }

        public static void FileDelete(this string fileName)
        {
            if (File.Exists(fileName))
                File.Delete(fileName);
        }

        /// <summary>
        /// Overwrites the destination; a missing source copies nothing.
        /// </summary>
        public static void FileCopy(this string sourceFileName, string destFileName)
        {
            if (File.Exists(sourceFileName))
                File.Copy(sourceFileName, destFileName, true);
        }

        public static void FileRename(this string oldName, string newName)
        {
            if (File.Exists(oldName))
            {
                // Removing the target first lets the move replace an existing file.
                if (File.Exists(newName))
                    File.Delete(newName);
                File.Move(oldName, newName);
            }
        }
    }
}
