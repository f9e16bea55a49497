using System.IO;

namespace libmpv
{
    public static class FileHelper
    {
        /// <summary>Opens a file for reading; other readers and writers may keep it open.</summary>
        public static Stream XOpenRead(string path) => new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

        /// <summary>Creates the file, or empties an existing one, for writing.</summary>
        public static Stream XWrite(string path) => new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
    }
}
