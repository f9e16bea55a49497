/*
 * Turns a block of header text into name/value pairs in the order they appear. Repeated names are
 * all kept, and blank lines are dropped.
 */
using System;
using System.Collections.Generic;

namespace libmpv.HttpWeb
{
    public static class HttpHeaderExtension
    {
        /// <summary>Parses "Name: value" lines; a line without a colon is skipped.</summary>
        public static List<KeyValuePair<string, string>> ParseHttpHeaders(this string headers)
        {
            var list = new List<KeyValuePair<string, string>>();
            foreach (var line in headers.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // The split happens at the first colon only, so colons inside values survive:
                // "Time: 10:00" gives "Time" and "10:00", both trimmed.
                var parts = line.Split(':', 2, StringSplitOptions.TrimEntries);
                if (parts.Length == 2) list.Add(new KeyValuePair<string, string>(parts[0], parts[1]));
            }
            return list;
        }
    }
}
