/*
 * Parses M3U playlists into a dictionary that maps group names to lists of entries, writes such a
 * dictionary back out as an extended M3U file, and fetches account info from a player API. The
 * file and URL loaders each open a stream and hand it to LoadFromStreamAsync. That method walks
 * the lines on a worker thread, passes finished entries to a local routine that files them into
 * groups, and uses ParseTag to pull group and title from other lines. LoadFromUrlAsync keeps its
 * request headers and cookies in instance fields that it resets on each call. The file and URL
 * loaders and the user-info call return null on failure instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using libmpv;
using libmpv.Collections;
using libmpv.Extensions;
using libmpv.FastJson;
using libmpv.HttpWeb;
using libmpv.NetCore;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;

namespace belreren.M3U
{
    /// <summary>
    ///     M3UFile
    /// </summary>
    public partial class M3UFile : IM3UFile
    {
        /// <summary>
        /// Prepended to the tag name when each entry line is written, so the line starts with this
        /// character followed by the extended tag.
        /// </summary>
        private static readonly char TagIdentifier = '#';
        /// <summary>
        /// Ends the attribute list: ParseTag takes the text after the first comma that follows the
        /// last attribute as the display name, and WriteEntry puts the title in that place.
        /// </summary>
        private static readonly char AttributeSeparator = ',';
        /// <summary>
        /// Written as its own line before an entry's tag line, and only when the entry has a user
        /// agent.
        /// </summary>
        private static readonly string OptUserAgent = "#EXTVLCOPT:http-user-agent";
        /// <summary>
        /// Key of the first group list created in each parse; entries without a group land in this
        /// list until another group is created.
        /// </summary>
        private static readonly string DefaultGroup = "AllChannels";
        public static readonly string GroupsName = "xtream-epg-settings-groups-v2";
        private static IM3UFile _instance = null;
        /// <summary>
        /// Request headers for LoadFromUrlAsync, cleared and refilled on every call so that headers
        /// from an earlier URL are not sent again.
        /// </summary>
        private ISafeDictionary<string, string> _headers = new SafeDictionary<string, string>();
        /// <summary>
        /// Cookies for LoadFromUrlAsync; emptied on every call and replaced by the parsed list only
        /// when the cookie string yields at least one cookie.
        /// </summary>
        private List<Cookie> _cookieList = new List<Cookie>();

        /// <summary>
        /// Matches name="value" pairs whose name is lowercase letters and hyphens; group 1 is the
        /// name and group 2 the value, which may be empty but cannot contain a quote, and
        /// upper-case names are not matched.
        /// </summary>
        private static readonly Regex TagRegex = new Regex(
            @"([a-z\-]+)=""([^""]*)\""",
            RegexOptions.Compiled | RegexOptions.Singleline);

        public static IM3UFile Instance
        {
            get
            {
                // Created on first access through ??=, after which the same object is returned to
                // every caller.
                return _instance ??= new M3UFile();
            }
        }

        /// <summary>
        ///     Load And Parsing M3U File Line By Line
        /// </summary>
        public async Task<ISafeDictionary<string, List<M3UEntry>>> LoadFromFileAsync(string file, CancellationToken ct)
        {
            // Any failure while opening or parsing the file, a missing path included, makes the
            // method return null.
            try
            {
                using var stream = File.OpenRead(file);
                return await LoadFromStreamAsync(stream, ct).ConfigureAwait(false);
            }
            catch
            {
                return null;
            }
        }

        public async Task<ISafeDictionary<string, List<M3UEntry>>> LoadFromUrlAsync(string url, string userAgent, string headersString, string cookieString, CancellationToken ct, string httpProxy = null)
        {
            try
            {
                if (_headers.Count > 0)
                {
                    _headers.Clear();
                }
                if (!headersString.IsEmpty())
                {
                    var listHeaders = headersString.ParseHttpHeaders();
                    if (listHeaders.Count > 0)
                    {
                        _headers.AddRange(listHeaders);
                    }
                }
                if (_cookieList.Count > 0)
                {
                    _cookieList.Clear();
                }
                if (!cookieString.IsEmpty())
                {
                    // The optional "Cookie:" prefix is removed so only name=value pairs remain,
                    // and these are scoped to the URL's host; an invalid URL throws here, which
                    // ends the call with null.
                    var text = cookieString.FastReplace("Cookie:", string.Empty).TrimFast();
                    var host = new Uri(url).Host;
                    var cookies = text.GetHttpCookiesFromHeader(host);
                    if (cookies.Count > 0)
                    {
                        _cookieList = cookies;
                    }
                }

                using var client = new HttpClientEx();
                client.UserAgent = userAgent;
                client.HttpProxy = httpProxy.IfEmpty(AppSettings.Instance.GetWebProxy());
                if (_headers.Count > 0)
                {
                    client.AddHeader(_headers);
                }
                if (_cookieList.Count > 0)
                {
                    client.AddCookie(_cookieList);
                }

                // The response stream stays open until LoadFromStreamAsync has finished reading
                // it, because both calls sit inside the using scope.
                using var stream = await client.GetStreamAsync(url, ct);
                return await LoadFromStreamAsync(stream, ct);
            }
            catch
            {
            }
            // Reached after any exception, a cancelled request included, so callers see null for
            // network and parsing errors alike.
            return null;
        }

        /// <summary>
        ///     Load And Parsing M3U File Line By Line
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public async Task<ISafeDictionary<string, List<M3UEntry>>> LoadFromStreamAsync(Stream stream, CancellationToken ct)
        {
            // The global counter is reset before parsing and raised once per entry passed to
            // addAction, so afterwards it holds the entry count of this playlist.
            AppSettings.TotalChannels = 0;
            return await Task.Run(() =>
            {
                var dict = new SafeDictionary<string, List<M3UEntry>> { { DefaultGroup, null } };
                var startTicksMs = DateTime.UtcNow.Ticks / (double)TimeSpan.TicksPerMillisecond;
                var count = 0;
                var entry = new M3UEntry();
                // currentGroup always points at the list created most recently, and it starts as
                // the default group's list.
                var currentGroup = dict[DefaultGroup] = new List<M3UEntry>();
                // Files an entry into a group. With entries A (group News) and then B (no group),
                // B joins News's list, because creating News moved currentGroup there. An entry
                // whose group is already a key is appended to that list and does not move
                // currentGroup.
                void addAction(M3UEntry parsedEntry)
                {
                    AppSettings.TotalChannels++;
                    if (parsedEntry.Group.IsEmpty())
                    {
                        currentGroup.Add(parsedEntry);
                    }
                    else if (dict.TryGetValue(parsedEntry.Group, out var value))
                    {
                        // A key can hold a null list, as the default group briefly does, so the
                        // list is created on demand.
                        value ??= dict[parsedEntry.Group] = new List<M3UEntry>();
                        value.Add(parsedEntry);
                    }
                    else
                    {
                        currentGroup = new List<M3UEntry> { parsedEntry };
                        dict[parsedEntry.Group] = currentGroup;
                    }
                }
                foreach (var lineSpan in stream.EnumerateLines())
                {
                    // Cancellation during reading returns the groups collected so far instead of
                    // throwing.
                    if (ct.IsCancellationRequested)
                    {
                        return dict;
                    }
                    // Lines that IsEntry accepts are handled there, using the running count, the
                    // entry being built and addAction; every other line is parsed as a tag below.
                    if (IsEntry(lineSpan.Span, ref count, ref entry, addAction))
                    {
                        continue;
                    }
                    var line = lineSpan.Span.ToString();
                    // The whole line is parsed with the entry's current group as fallback, so a
                    // line without group-title keeps the group the entry already had, while Title
                    // is always overwritten, possibly with null.
                    var tag = ParseTag(line, 0, line.Length, entry.Group);
                    entry.Group = tag.Group;
                    entry.Title = tag.Title;
                }
                // Elapsed wall time in milliseconds, taken from tick counts converted to double.
                Console.WriteLine(@"Time taken: {0} ms", DateTime.UtcNow.Ticks / (double)TimeSpan.TicksPerMillisecond - startTicksMs);
                return dict;
            }, ct).ConfigureAwait(false);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static ParsedTag ParseTag(string text, int startIndex, int endIndex, string defaultGroup)
        {
            // Title starts null and Group starts as the fallback; both are filled as matches are
            // found.
            var tag = new ParsedTag { Group = defaultGroup };
            try
            {
                text = text.UnsafeSubstring(startIndex, endIndex - startIndex);
                var matches = TagRegex.Matches(text);
                var lastAttributeEnd = 0;
                for (var i = 0; i < matches.Count; i++)
                {
                    var match = matches[i];
                    if (match.Groups.Count <= 1)
                    {
                        continue;
                    }
                    var attrName = match.Groups[1].Value.TrimFast();
                    var attrValue = match.Groups[2].Value.TrimFast();
                    // Records where the last matched attribute ends, so that commas inside earlier
                    // quoted values are not taken as the separator.
                    lastAttributeEnd = match.Index + match.Length;
                    // Attributes are picked by their first letter: group-title sets the group and
                    // tvg-name the title, which the display name after the comma then replaces.
                    switch (attrName.FirstOrDefault())
                    {
                        case 'g':
                            tag.Group = attrValue.IfEmpty(defaultGroup);
                            break;
                        case 't' when attrName == "tvg-name":
                            tag.Title = attrValue.TrimFast();
                            break;
                    }
                }
                // For `#EXTINF:-1 tvg-name="A" group-title="News",BBC One` the group becomes News
                // and the title becomes "A", then "BBC One" from after the comma; with no comma
                // the title stays "A".
                var separator = text.IndexOf(AttributeSeparator, lastAttributeEnd);
                var displayName = separator == -1 ? null : text.Substring(separator + 1).TrimFast();
                if (displayName.IsNotEmpty())
                {
                    tag.Title = displayName;
                }
            }
            catch
            {
                // ignored
            }
            return tag;
        }

        /// <summary>
        ///     Write Playlist
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public async Task WritePlaylistAsync(string fileName, ISafeDictionary<string, List<M3UEntry>> dict,
            CancellationToken ct)
        {
            // The whole write runs on a worker thread, and errors inside it are swallowed, so the
            // returned task completes even when nothing was written.
            await Task.Run(() =>
            {
                void WriteEntry(BinaryWriter writer, M3UEntry entry)
                {
                    if (!entry.UserAgent.IsEmpty())
                    {
                        writer.WriteLine(string.Concat(OptUserAgent, "=", entry.UserAgent));
                    }
                    var sb = new StringBuilder(512);
                    sb.Append(TagIdentifier);
                    sb.Append(M3UTag.Extended);
                    sb.Append(":-1 ");
                    sb.Append("tvg-id=\"");
                    sb.Append(entry.TvgId);
                    sb.Append("\" ");

                    sb.Append("tvg-name=\"");
                    sb.Append(entry.TvgName);
                    sb.Append("\" ");

                    sb.Append("tvg-logo=\"");
                    sb.Append(entry.ImageUrl);
                    sb.Append("\" ");

                    sb.Append("group-title=\"");
                    sb.Append(entry.Group);
                    sb.Append("\" ");

                    sb.Append("tvg-url=\"");
                    sb.Append(entry.EpgUrl);
                    sb.Append("\" ");

                    // EpgUrl is written under both attribute names.
                    sb.Append("url-tvg=\"");
                    sb.Append(entry.EpgUrl);
                    sb.Append("\" ");

                    sb.Append("catchup=\"");
                    sb.Append(entry.CatchupType);
                    sb.Append("\" ");

                    sb.Append("catchup-days=\"");
                    sb.Append(entry.CatchupDays);
                    sb.Append("\" ");

                    sb.Append("catchup-source=\"");
                    sb.Append(entry.CatchupSource);
                    // The closing quote and comma end the attribute list, and the title that
                    // follows is what ParseTag reads back as the display name; an empty Group is
                    // written as group-title="", which ParseTag turns back into the fallback
                    // group.
                    sb.Append("\",");

                    sb.Append(entry.Title);
                    writer.WriteLine(sb.ToString());
                    // The stream link goes on the line directly after its tag line.
                    writer.WriteLine(entry.Link);
                    sb.Clear();
                }

                // Enumerated lazily inside the try, group by group in dictionary order, so a
                // failure in any group stops the write silently.
                var entries = dict.SelectMany(x => x.Value);
                try
                {
                    // The output name joins fileName's file name, the current UTC tick count and
                    // ".m3u" under media/, so each call writes a new file instead of replacing the
                    // previous one.
                    var filePath = "media/".CreateSubDirFile(string.Concat(fileName.GetFileName(), DateTime.UtcNow.Ticks, ".m3u"), true);
                    using var fileWrite = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                    var writer = new BinaryWriter(fileWrite, Encoding.UTF8);
                    writer.WriteLine($"#{M3UTag.Header}");
                    foreach (var entry in entries)
                    {
                        WriteEntry(writer, entry);
                    }
                }
                catch
                {
                    // ignored
                }
            }, ct);
        }

        public async Task<MagUserInfo> GetUserInfoAsync(string url, string userAgent, CancellationToken ct)
        {
            try
            {
                var mag = await GetPlayerApiAsync(url, userAgent, ct);
                // Returns null when the response was empty or could not be parsed.
                return mag?.user_info;
            }
            catch
            {
                // ignored
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private async Task<MagPlayerApi> GetPlayerApiAsync(string url, string userAgent, CancellationToken ct)
        {
            try
            {
                MagPlayerApi mag = null;
                using var httpclient = new HttpClientEx();
                httpclient.UserAgent = userAgent;
                // Uses only the application-wide proxy, with no custom headers or cookies.
                httpclient.HttpProxy = AppSettings.Instance.GetWebProxy();
                var text = await httpclient.GetStringAsync(url, ct);
                if (text.IsNotEmpty())
                    mag = JsonConvert.Deserialize<MagPlayerApi>(text);

                return mag;
            }
            catch
            {
                // ignored
            }
            return null;
        }

        /// <summary>
        /// Carries the group and title that ParseTag extracts from a single line.
        /// </summary>
        private sealed class ParsedTag
        {
            public string Group;
            public string Title;
        }
    }
}
