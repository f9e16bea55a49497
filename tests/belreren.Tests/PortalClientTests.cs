using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using belreren.M3U;
using belreren.M3U.Xtream;
using IptvStandIn;
using Xunit;

namespace belreren.Tests
{
    /// <summary>
    /// PortalClient against the stand-in's Xtream panel (user demo, password s3cret&amp;1).
    /// PlaylistData holds M3UEntry, whose WPF types cannot load here: a successful login runs up to
    /// building it, which throws FileNotFoundException (PresentationCore) in these tests only.
    /// </summary>
    public class PortalClientTests
    {
        [Theory]
        [InlineData(HttpRequestMethods.GET)]
        [InlineData(HttpRequestMethods.POST)]
        public async Task Login_OnAddressWithPath_FallsBackToHostRoot_TakesOverServerAddress_AndLoadsCategories(HttpRequestMethods method)
        {
            using var server = new StandInServer();
            var client = new PortalClient { RequestMethod = method };

            // The primary login at .../panel/player_api.php finds nothing; the secondary at the
            // host root answers, and its server_info replaces the address (path dropped).
            await LoginAsync(client, server.BaseUrl + "panel");

            Assert.Equal(server.BaseUrl.TrimEnd('/'), client.Url);
            var m = method.ToString();
            Assert.Equal(new[] { m + " login", m + " get_live_categories", m + " get_vod_categories", m + " get_series_categories" }, server.XtreamRequests);
            var user = (await client.GetPlayerApiAsync(CancellationToken.None)).user_info;
            Assert.Equal(("Active", "1893456000", "demo"), (user.status, user.exp_date, user.username));
        }

        [Fact]
        public async Task Login_WrongPassword_ReturnsNull()
        {
            using var server = new StandInServer();

            Assert.Null(await new PortalClient().LoadPlaylistAsync(server.BaseUrl, "", "demo", "wrong", CancellationToken.None));
        }

        [Fact]
        public async Task FilteredEpg_DropsEndedProgrammes_NewestFirst()
        {
            using var server = new StandInServer();
            var client = new PortalClient();
            await LoginAsync(client, server.BaseUrl);

            var epg = await client.LoadFilteredEpgAsync("101", CancellationToken.None);

            Assert.Equal(new[] { 4102444800L, 1577840400L }, epg.epg_listings.Select(item => item.start_timestamp));
        }

        [Fact]
        public async Task BuildUrl_LiveWithoutExtension_HasNoTypeSegment()
        {
            using var server = new StandInServer();
            var client = new PortalClient();
            await LoginAsync(client, server.BaseUrl);

            Assert.Equal(server.BaseUrl + "demo/s3cret&1/101", client.BuildUrl("101", UrlTypeEnum.Live, "live", ""));
        }

        private static async Task LoginAsync(PortalClient client, string url)
        {
            try
            {
                await client.LoadPlaylistAsync(url, "", "demo", "s3cret&1", CancellationToken.None);
            }
            catch (FileNotFoundException)
            {
                // PlaylistData (see above).
            }
        }
    }
}
