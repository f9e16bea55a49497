using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using belreren.Classes;
using belreren.M3U;
using belreren.M3U.Xtream.Entities;
using IptvStandIn;
using Xunit;

namespace belreren.Tests
{
    /// <summary>
    /// MagClient against the stand-in portal (data/stalker). The player's calls are static, so
    /// every test sets up the one shared client.
    /// </summary>
    public class MagClientTests
    {
        private const string Mac = "00:1A:79:00:00:01";

        private static MagClient Client(StandInServer server, string path = "c/", string method = "POST", string mac = Mac, string serial = null)
        {
            var client = MagClient.GetInstance();
            client.SetAccount(new Account { Name = "mag", Address = server.BaseUrl + path, Mac = mac, SerialNumber = serial, RequestMethod = method });
            return client;
        }

        /// <summary>
        /// A short "c/" address and a full load.php address are both expected to reach the portal,
        /// which answers only at its two load.php paths.
        /// </summary>
        [Theory]
        [InlineData("c/", "GET")]
        [InlineData("stalker_portal/server/load.php", "GET")]
        public async Task OpenAccount_HandshakeAndProfile_ThenInfoGenresAndCategories(string path, string method)
        {
            using var server = new StandInServer();
            var client = Client(server, path, method);

            // The profile (the last request) needs the derived serial number, the MAC cookie and the token.
            Assert.True(await client.ConnectAsync(CancellationToken.None));
            Assert.Contains("mac=" + Mac, server.LastHeaders["Cookie"]);
            Assert.StartsWith("Bearer ", server.LastHeaders["Authorization"]);
            Assert.Equal(new[] { "All", "News", "Sport" }, (await client.GetGenresAsync(CancellationToken.None)).Select(g => g.title));
            Assert.Equal("Films", (await client.GetCategoriesAsync("vod", CancellationToken.None)).Single().title);
            Assert.Equal("Shows", (await client.GetCategoriesAsync("series", CancellationToken.None)).Single().title);
            Assert.Equal("2030-01-01 00:00:00", (await client.GetAccountInfoAsync(CancellationToken.None)).exp_date);
        }

        /// <summary>
        /// An unknown MAC fails at the handshake; the known MAC with a serial unlike the portal's
        /// fails at the profile; both are expected to give false, not an exception.
        /// </summary>
        [Theory]
        [InlineData("00:1A:79:00:00:02", null)]
        [InlineData(Mac, "0000000000000")]
        public async Task OpenAccount_UnknownMacOrWrongSerial_IsRefused(string mac, string serial)
        {
            using var server = new StandInServer();
            Assert.False(await Client(server, mac: mac, serial: serial).ConnectAsync(CancellationToken.None));
        }

        [Fact]
        public async Task Lists_GenreChannelsAndVodPages_EpgTableOfADay()
        {
            using var server = new StandInServer();
            var client = Client(server);
            await client.ConnectAsync(CancellationToken.None);

            Assert.Equal(new[] { "News One", "News Two" }, (await client.GetListAsync<MagChannel>("itv", "1", "", 0, CancellationToken.None)).Select(c => c.name));
            Assert.Equal(2, (await client.GetListAsync<MagVod>("vod", "5", "", 1, CancellationToken.None)).Count);
            Assert.Equal(new[] { "100", "101", "102" }, (await client.GetListAsync<MagVod>("vod", "5", "", 0, CancellationToken.None)).Select(v => v.id));
            // That day's three programmes span two pages, so the table is expected to come from
            // more than one page.
            var day = await client.LoadEpgTableAsync("10", "2024-05-10", CancellationToken.None);
            Assert.Equal(new[] { "Morning news", "Noon news", "Evening news" }, day.Select(item => item.name));
        }

        /// <summary>
        /// The portal replies "ffmpeg " plus address and path, so matching BaseUrl + path shows the
        /// client drops the prefix. "503" is the programme id (channel 10, start 1715371200); film
        /// 100 has no episodes, so its "5" is ignored; series 200 episode 2 gives 200_2.
        /// </summary>
        [Theory]
        [InlineData(UrlTypeEnum.Live, "ffmpeg http://localhost/ch/10_", "", "live/10.ts")]
        [InlineData(UrlTypeEnum.TvArchive, "503", "", "archive/10/1715371200.ts")]
        [InlineData(UrlTypeEnum.Vod, "/media/100.mpg", "5", "vod/100.mp4")]
        [InlineData(UrlTypeEnum.Series, "/media/200.mpg", "2", "vod/200_2.mp4")]
        public async Task Links_ForChannelProgrammeFilmAndEpisode(UrlTypeEnum type, string cmd, string series, string path)
        {
            using var server = new StandInServer();
            await Client(server).ConnectAsync(CancellationToken.None);

            var entry = type == UrlTypeEnum.Live || type == UrlTypeEnum.TvArchive
                ? await MagClient.GetStreamLink(type, cmd, "ffmpeg", "10", "", CancellationToken.None)
                : await MagClient.GetFilmOrSeriesLink(type, cmd, series, series, "custom", CancellationToken.None);

            Assert.Equal(server.BaseUrl + path, entry.Link);
            // Channels and programmes carry their channel's short guide.
            Assert.Equal(type == UrlTypeEnum.Live || type == UrlTypeEnum.TvArchive ? 4 : 0, entry.Epg?.Count ?? 0);
        }

        [Fact]
        public async Task Link_RefusedAfterTheSessionExpires_IsGivenAfterStreamUpdateLink()
        {
            using var server = new StandInServer();
            await Client(server).ConnectAsync(CancellationToken.None);
            // Every request but the handshake is now refused until a new token is taken.
            server.ExpireStalkerTokens();

            // A refused link is expected as null, not an exception; after StreamUpdateLink the
            // same request gets its link, so that call is expected to open a new session.
            Assert.Null(await MagClient.GetStreamLink(UrlTypeEnum.Live, "ffmpeg http://localhost/ch/20_", "ffmpeg", "20", "", CancellationToken.None));
            await MagClient.StreamUpdateLink(CancellationToken.None);
            Assert.Equal(server.BaseUrl + "live/20.ts", (await MagClient.GetStreamLink(UrlTypeEnum.Live, "ffmpeg http://localhost/ch/20_", "ffmpeg", "20", "", CancellationToken.None)).Link);
        }
    }
}
