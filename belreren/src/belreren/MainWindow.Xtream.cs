using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using libmpv.Collections;
using belreren.Classes;
using belreren.Controls.MessageBox;
using belreren.Language;
using belreren.M3U.Models;
using belreren.M3U.Xtream;

namespace belreren
{
    public partial class MainWindow
    {
        /// <summary>
        /// Opens an Xtream account (Username and Password set): logs in through the shared
        /// PortalClient, set from the account, and loads the live channels grouped by category
        /// for LocalPlayer. A failed login is shown to the user and gives (null, null).
        /// </summary>
        private async Task<(PlaylistData data, ISafeDictionary<string, List<M3UEntry>> live)> LoadXtreamAccountAsync(Account account)
        {
            var client = PortalClient.GetInstance();
            client.UserAgent = account.UserAgent;
            client.Headers = account.Headers;
            client.LoadCookies(account.Address, account.Cookie);
            client.HttpProxy = account.HttpProxy;
            // The dialogs store "GET" or "POST"; POST is PortalClient's default.
            client.RequestMethod = account.RequestMethod == "GET" ? HttpRequestMethods.GET : HttpRequestMethods.POST;
            // Null when the login or the live categories fail; an empty PlaylistData (no Entry)
            // when the address is empty or the request threw.
            var data = await client.LoadPlaylistAsync(account.Address, string.Empty, account.Username, account.Password, CancellationToken.None);
            if (data?.Entry == null)
            {
                MessageBoxShow.ShowError(LanguageManager.GetLanguageValue("XtreamLoginFailed"));
                return (null, null);
            }
            var live = await client.LoadChannelGroupsAsync(CancellationToken.None);
            return (data, live);
        }
    }
}
