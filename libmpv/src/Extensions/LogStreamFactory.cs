using System.IO;

namespace libmpv.Extensions
{
    public static class LogStreamFactory
    {
        /// <summary>Creates the log file, and its folder when missing; an existing file is emptied.</summary>
        public static FileStream Create(string path)
        {
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            return new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
        }

        /// <summary>Opens the log file to write at its end.</summary>
        public static FileStream Append(string path) => new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.Read);
    }
}
