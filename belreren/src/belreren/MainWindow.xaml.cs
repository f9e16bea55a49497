/*
 * Runs the main window, which shows the saved accounts and, in a frame beside them, one page at a
 * time: an add or edit dialog, the parental PIN control or the player. ShowPage hides the list and
 * navigates the frame. Each dialog's OK or Cancel, like Remove, Restore and the PIN actions, ends
 * in ShowAccounts, which empties the frame and rebinds the list to Database.DataAccount.
 * Open_Click picks a loader by the account's fields and opens the player only when that load
 * returned data.
 */
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;
using libmpv.Collections;
using belreren.Classes;
using belreren.Controls.OpenDialog;
using belreren.Controls.ParentalControls;
using belreren.M3U.Models;
using belreren.Pages.VideoPlayer;

namespace belreren
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // The frame keeps no way back: a page left is closed, and Back would reopen it.
            MainFrame.Navigated += (s, e) =>
            {
                while (MainFrame.RemoveBackEntry() != null)
                {
                }
            };
            // Pages reach the window through this: the player's Return calls ShowAccounts on it,
            // and its open-file dialog uses it as owner.
            AppSettings.Main = this;
            ShowAccounts();
        }

        /// <summary>
        /// Back to the saved-accounts list, read again from Database.
        /// </summary>
        public void ShowAccounts()
        {
            // Clearing Content drops the page the frame held, so a closed dialog or player is not
            // kept on screen.
            MainFrame.Content = null;
            MainFrame.Visibility = Visibility.Collapsed;
            AccountsPanel.Visibility = Visibility.Visible;
            // Setting the same collection again would not rebind the list, so it is cleared first
            // to make it re-read the accounts Database changed.
            AccountList.ItemsSource = null;
            AccountList.ItemsSource = Database.DataAccount;
        }

        private void ShowPage(object page)
        {
            AccountsPanel.Visibility = Visibility.Collapsed;
            MainFrame.Visibility = Visibility.Visible;
            MainFrame.Navigate(page);
        }

        private void AddPlaylist_Click(object sender, RoutedEventArgs e)
        {
            // No account and not editing: the dialog starts empty, and its OK adds a new account.
            var dialog = new AddPlaylistAccountDialog(null, false);
            dialog.OkClick += (s, args) => SaveAccount(null, args);
            dialog.CancelClick += (s, args) => ShowAccounts();
            ShowPage(dialog);
        }

        private void AddPortal_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new AddAccountDialog(null, false);
            dialog.OkClick += (s, args) => SaveAccount(null, args);
            dialog.CancelClick += (s, args) => ShowAccounts();
            ShowPage(dialog);
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // Neither dialog holds an Xtream login (both write it empty), so such an account is
            // not opened in one.
            if (AccountList.SelectedItem is not Account account || (!string.IsNullOrEmpty(account.Username) && string.IsNullOrEmpty(account.Mac)))
            {
                return;
            }
            // An account with a MAC goes to the portal dialog; one with no MAC and no username
            // goes to the playlist dialog.
            if (!string.IsNullOrEmpty(account.Mac))
            {
                var dialog = new AddAccountDialog(account, true);
                dialog.OkClick += (s, args) => SaveAccount(account, args);
                dialog.CancelClick += (s, args) => ShowAccounts();
                ShowPage(dialog);
            }
            else
            {
                var dialog = new AddPlaylistAccountDialog(account, true);
                dialog.OkClick += (s, args) => SaveAccount(account, args);
                dialog.CancelClick += (s, args) => ShowAccounts();
                ShowPage(dialog);
            }
        }

        /// <summary>
        /// A null editedAccount means a new one is added; otherwise the edited record is replaced
        /// by the dialog's result. The list is shown only after the database call finishes.
        /// </summary>
        private async void SaveAccount(Account editedAccount, belreren.Events.AccountEventArgs args)
        {
            if (editedAccount == null)
            {
                await Database.AddAccountAsync(args.Account);
            }
            else
            {
                await Database.EditAccountAsync(editedAccount, args.Account);
            }
            ShowAccounts();
        }

        private async void Remove_Click(object sender, RoutedEventArgs e)
        {
            if (AccountList.SelectedItem is Account account)
            {
                await Database.RemoveAccountAsync(account);
                ShowAccounts();
            }
        }

        private void ParentalPin_Click(object sender, RoutedEventArgs e)
        {
            var control = new ParentalControl { OldPin = AppSettings.ConfigMng.ParentalControlPin };
            control.SetPinClick += (s, args) =>
            {
                AppSettings.ConfigMng.ParentalControlPin = control.NewPin;
                ShowAccounts();
            };
            control.ResetPinClick += (s, args) =>
            {
                // Resetting stores an empty PIN rather than the control's NewPin.
                AppSettings.ConfigMng.ParentalControlPin = string.Empty;
                ShowAccounts();
            };
            control.CancelPinClick += (s, args) => ShowAccounts();
            ShowPage(control);
        }

        private async void Backup_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog { FileName = Constants.DataBaseName, Filter = "JSON|*.json" };
            if (dialog.ShowDialog(this) == true)
            {
                await Database.BackupDatabaseToFile(dialog.FileName);
            }
        }

        private async void Restore_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "JSON|*.json" };
            if (dialog.ShowDialog(this) == true)
            {
                await Database.RestoreDatabaseFromFile(dialog.FileName);
                // The restored file is loaded back into memory before ShowAccounts reads
                // DataAccount; without that reload the list would still show the old accounts.
                await Database.LoadDatabaseAsync();
                ShowAccounts();
            }
        }

        /// <summary>
        /// Opens the selected account in the player screen, by its fields: a MAC is a MAG portal,
        /// a username and password an Xtream panel, anything else a playlist file or URL.
        /// </summary>
        private async void Open_Click(object sender, RoutedEventArgs e)
        {
            if (AccountList.SelectedItem is not Account account)
            {
                return;
            }
            PlaylistData data;
            // Stays null for a MAG portal; only Xtream and playlist accounts hand grouped live
            // entries to the player.
            ISafeDictionary<string, List<M3UEntry>> liveData = null;
            if (!string.IsNullOrEmpty(account.Mac))
            {
                data = await LoadMagAccountAsync(account);
            }
            else if (!string.IsNullOrEmpty(account.Username) && !string.IsNullOrEmpty(account.Password))
            {
                (data, liveData) = await LoadXtreamAccountAsync(account);
                // The account's lists are read only when the Xtream load returned data; otherwise
                // data stays null and nothing opens.
                data = data == null ? null : await ReadAccountListsAsync(account, data);
            }
            else
            {
                liveData = await LoadPlaylistAsync(account.Address, account.UserAgent, account.Headers, account.Cookie, account.HttpProxy);
                // A playlist has only live groups, so they go in both as the PlaylistData's last
                // argument and as liveData.
                data = liveData == null ? null : await ReadAccountListsAsync(account, new PlaylistData(null, null, null, null, null, PortalType.Playlist, null, liveData));
            }
            if (data != null)
            {
                ShowPage(new LocalPlayer(account, data, liveData));
            }
        }
    }
}
