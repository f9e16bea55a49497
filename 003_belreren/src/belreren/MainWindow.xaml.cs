using System.Windows;
using Microsoft.Win32;
using belreren.Classes;
using belreren.Controls.OpenDialog;
using belreren.Controls.ParentalControls;

namespace belreren
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            AppSettings.Main = this;
            ShowAccounts();
        }

        /// <summary>
        /// Back to the saved-accounts list, read again from Database.
        /// </summary>
        public void ShowAccounts()
        {
            MainFrame.Content = null;
            MainFrame.Visibility = Visibility.Collapsed;
            AccountsPanel.Visibility = Visibility.Visible;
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
            if (AccountList.SelectedItem is not Account account)
            {
                return;
            }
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

        private async void SaveAccount(Account editedAccount, belreren.Events.AccountEventArgs args)
        {
            if (editedAccount == null)
            {
                await Database.AddAccountAsync(args.Acc);
            }
            else
            {
                await Database.EditAccountAsync(editedAccount, args.Acc);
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
                await Database.LoadDatabaseAsync();
                ShowAccounts();
            }
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
