/*
 * Runs OsdbClient search and SubtitleEntry download against the local StandInServer. Each test
 * points the static OsdbClient.ServerUrl at the server's osdb/ path before creating a client, so
 * that shared static is set anew every time.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IptvStandIn;
using libmpv.OSDB;
using Xunit;

namespace belreren.Tests
{
    public class SubtitlesTests
    {
        [Theory]
        [InlineData("fre", "French")]
        [InlineData("", "English French")]
        public async Task Search_ReturnsTheHitsOfTheLanguage(string language, string names)
        {
            using var server = new StandInServer();
            OsdbClient.ServerUrl = server.BaseUrl + "osdb/";
            using var client = new OsdbClient();
            var hits = (await client.SearchSubtitlesFromQueryAsync(language, "big buck bunny")).ToList();
            Assert.Equal(names, string.Join(" ", hits.Select(h => h.SubLanguageName)));
            // The last hit is the French one, and its bucket links are the .gz and .zip downloads
            // under the server's osdb/download path.
            Assert.Equal(new[] { server.BaseUrl + "osdb/download/Big.Buck.Bunny.2008.fr.srt.gz", server.BaseUrl + "osdb/download/Big.Buck.Bunny.2008.fr.srt.zip" }, hits.Last().BucketLinks);
        }

        [Fact]
        public async Task Search_ServerNotAnswering_IsNull()
        {
            // The server is disposed before use, so its address refuses connections and the search
            // returns null rather than throwing.
            var server = new StandInServer();
            server.Dispose();
            OsdbClient.ServerUrl = server.BaseUrl + "osdb/";
            using var client = new OsdbClient();
            Assert.Null(await client.SearchSubtitlesFromQueryAsync("eng", "big buck bunny"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task FetchFileContent_UnpacksTheSubtitleAndReportsItsPath(bool zipOnly)
        {
            using var server = new StandInServer();
            OsdbClient.ServerUrl = server.BaseUrl + "osdb/";
            // The static download folder gets a unique name per run, and the finally block deletes
            // it even when an assertion fails.
            SubtitleEntry.DownloadFolder = Path.Combine(Path.GetTempPath(), "belreren-tests-" + Guid.NewGuid().ToString("N"));
            try
            {
                using var client = new OsdbClient();
                // Single asserts the English search yields exactly one hit.
                var hit = (await client.SearchSubtitlesFromQueryAsync("eng", "big buck bunny")).Single();
                string reported = null;
                // With zipOnly the direct URL is null, leaving only the zip link; both routes must
                // produce the same unpacked .srt and report its path.
                var entry = new SubtitleEntry("big buck bunny")
                {
                    FileName = hit.FileName,
                    SubtitleUrl = zipOnly ? null : hit.DownloadLink,
                    ZipDownloadLink = hit.ZipDownloadLink,
                    DownloadCompleteAction = (sender, path) => reported = path
                };
                await entry.FetchFileContent();
                Assert.Equal(Path.Combine(SubtitleEntry.DownloadFolder, "Big.Buck.Bunny.2008.en.srt"), reported);
                Assert.Equal(File.ReadAllText(Path.Combine(server.DataDir, "subtitles", "Big.Buck.Bunny.2008.en.srt")), File.ReadAllText(reported));
            }
            finally
            {
                Directory.Delete(SubtitleEntry.DownloadFolder, true);
            }
        }
    }
}
