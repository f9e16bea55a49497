using System.Threading;
using System.Threading.Tasks;
using belreren.Classes;
using belreren.Controls.MessageBox;
using belreren.Language;
using belreren.M3U.Models;

namespace belreren
{
    public partial class MainWindow
    {
        /// <summary>
        /// Open for an account with a MAC: the MAG client set from the account, then what
        /// LocalPlayer takes for it: the portal's genres, film and series categories and account
        /// info, with the saved favourites and hidden groups. Null, after telling the user, when the
        /// portal refuses the box.
        /// </summary>
        private async Task<PlaylistData> LoadMagAccountAsync(Account account)
        {
            var client = MagClient.GetInstance();
            client.SetAccount(account);
            var data = await client.LoadAccountAsync(CancellationToken.None);
            if (data == null)
            {
                MessageBoxShow.ShowError(LanguageManager.GetLanguageValue("MagPortalRefused"));
                return null;
            }
            // The portal counts no channels: the count of an account opened before is not shown.
            AppSettings.TotalChannels = 0;
            return await ReadAccountListsAsync(account, data);
        }
    }
}
