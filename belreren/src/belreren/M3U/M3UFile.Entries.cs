using System;
using belreren.M3U.Models;

namespace belreren.M3U
{
    public partial class M3UFile
    {
        /// <summary>
        /// Handles every line but #EXTINF, whose attributes the caller parses. A URL line gives the
        /// pending entry its link, hands it to add and starts the next entry; #EXTVLCOPT's user
        /// agent goes to the pending entry; blank lines and other directives are skipped.
        /// </summary>
        private static bool IsEntry(ReadOnlySpan<char> line, ref int count, ref M3UEntry entry, Action<M3UEntry> add)
        {
            line = line.Trim();
            if (line.IsEmpty)
            {
                return true;
            }
            if (line[0] == TagIdentifier)
            {
                if (line.StartsWith(OptUserAgent, StringComparison.OrdinalIgnoreCase))
                {
                    entry.UserAgent = line.Slice(OptUserAgent.Length).TrimStart('=').Trim().ToString();
                    return true;
                }
                return !line.Slice(1).StartsWith(M3UTag.Extended, StringComparison.OrdinalIgnoreCase);
            }
            entry.Link = line.ToString();
            add(entry);
            count++;
            entry = new M3UEntry();
            return true;
        }
    }
}
