using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using libmpv.Extensions;
using libmpv.HttpWeb;

namespace libmpv.OSDB
{
    /// <summary>
    /// One hit in the subtitles list, and the download of its file.
    /// </summary>
    public class SubtitleEntry
    {
        public SubtitleEntry(string query)
        {
            Query = query;
        }

        /// <summary>Where downloaded subtitles are unpacked.</summary>
        public static string DownloadFolder { get; set; } = Path.Combine(Path.GetTempPath(), "belreren", "Subtitles");

        /// <summary>The search text that found this entry.</summary>
        public string Query { get; }

        public List<string> BucketLinks { get; set; }

        /// <summary>The links, joined for display.</summary>
        public string Directory { get; set; }

        public string FileName { get; set; }

        public string LanguageName { get; set; }

        /// <summary>The subtitle packed as .gz.</summary>
        public string SubtitleUrl { get; set; }

        /// <summary>The subtitle packed in a .zip; used when there is no .gz link.</summary>
        public string ZipDownloadLink { get; set; }

        /// <summary>Called with this entry and the unpacked file's path once the file is written.</summary>
        public Action<object, string> DownloadCompleteAction { get; set; }

        /// <summary>
        /// Downloads the archive and unpacks the subtitle into DownloadFolder, under its own name;
        /// a .zip gives the entry named FileName, or else its first one. No await leaves the
        /// caller's context, so a call from the UI thread reports on the UI thread.
        /// </summary>
        public async Task FetchFileContent()
        {
            System.IO.Directory.CreateDirectory(DownloadFolder);
            string path;
            using (var client = new HttpClientEx())
            {
                if (SubtitleUrl.IsNotEmpty())
                {
                    path = Path.Combine(DownloadFolder, Path.GetFileName(FileName));
                    using (var gzip = new GZipStream(await client.GetStreamAsync(SubtitleUrl, CancellationToken.None), CompressionMode.Decompress))
                    using (var file = File.Create(path))
                    {
                        await gzip.CopyToAsync(file);
                    }
                }
                else
                {
                    using (var zip = new ZipArchive(new MemoryStream(await client.GetBytesAsync(ZipDownloadLink, CancellationToken.None))))
                    {
                        var entry = zip.GetEntry(FileName) ?? zip.Entries[0];
                        path = Path.Combine(DownloadFolder, Path.GetFileName(entry.Name));
                        entry.ExtractToFile(path, true);
                    }
                }
            }
            DownloadCompleteAction?.Invoke(this, path);
        }
    }
}
