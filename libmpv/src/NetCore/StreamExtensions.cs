using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace libmpv.NetCore
{
    public static class StreamExtensions
    {
        /// <summary>
        /// The lines of a UTF-8 text stream (a byte order mark is skipped), split at LF, CRLF or
        /// CR, without the line breaks; a last line without a break is returned too. The stream is
        /// left open.
        /// </summary>
        public static IEnumerable<ReadOnlyMemory<char>> EnumerateLines(this Stream stream)
        {
            using var reader = new StreamReader(stream, Encoding.UTF8, true, 8192, true);
            string line;
            while ((line = reader.ReadLine()) != null)
                yield return line.AsMemory();
        }
    }
}
