/*
 * Hosts a form for adding or editing a portal account. The constructor fills the boxes from an
 * existing Account or leaves them blank, and each text box gets a command that empties it. The MAC
 * address sits in two overlapping boxes that RevealButtonMac swaps, copying the text across each
 * time. Yes_Click reads the MAC from whichever box is in use, validates, and either shows a notice
 * or raises OkClick with a newly built Account. The poster is chosen through a file dialog, loaded
 * off the UI thread and applied through the dispatcher, while PosterPath records the latest
 * choice.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using libmpv;
using libmpv.Extensions;
using libmpv.VistaDialog;
using belreren.Classes;
using belreren.Events;
using belreren.Controls.MessageBox;
using belreren.Data;
using belreren.Extensions;
using belreren.Helpers;
using belreren.Language;


namespace belreren.Controls.OpenDialog
{
    /// <summary>
    /// AddAccountDialog.xaml 的互動邏輯
    /// </summary>
    public partial class AddAccountDialog : Page
    {
        /// <summary>
        /// isEdit only chooses the header text. A null account leaves every box empty except the
        /// request method. Both MAC boxes receive the same value, so either one can be shown first
        /// without losing it.
        /// </summary>
        public AddAccountDialog(Account account, bool isEdit)
        {
            InitializeComponent();
            NameBoxClearCommand = new RelayCommand(NameBoxClear);
            AddressBoxClearCommand = new RelayCommand(AddressBoxClear);
            SnBoxClearCommand = new RelayCommand(SnBoxClear);
            DeviceIdBoxClearCommand = new RelayCommand(DeviceIdBoxClear);
            DeviceId2BoxClearCommand = new RelayCommand(DeviceId2BoxClear);
            FirmwareBoxClearCommand = new RelayCommand(FirmwareBoxClear);
            StbModelBoxClearCommand = new RelayCommand(StbModelBoxClear);
            TimeZoneBoxClearCommand = new RelayCommand(TimeZoneBoxClear);

            HeadersBoxClearCommand = new RelayCommand(HeadersBoxClear);
            CookieBoxClearCommand = new RelayCommand(CookieBoxClear);
            UserAgentBoxClearCommand = new RelayCommand(UserAgentBoxClear);
            PlayerUserAgentBoxClearCommand = new RelayCommand(PlayerUserAgentBoxClear);
            HttpProxyBoxClearCommand = new RelayCommand(HttpProxyBoxClear);
            if (isEdit)
            {
                TbHeader.Text = LanguageManager.GetLanguageValue("Header_EditAccountPanelText");
            }
            else
            {
                TbHeader.Text = LanguageManager.GetLanguageValue("Header_AddAccountPanelText");
            }

            if (account != null)
            {
                tbName.Text = account.Name;
                tbAddress.Text = account.Address;
                MacUnmask.Text = account.Mac;
                MacHidden.Text = account.Mac;

                tbSerialNumber.Text = account.SerialNumber;
                tbDeviceId.Text = account.DeviceID;
                tbDeviceId2.Text = account.DeviceID2;
                tbFirmware.Text = account.Firmware;
                tbStbModel.Text = account.StbModel;
                tbTimeZone.Text = account.TimeZone;

                tbHttpHeaders.Text = account.Headers;
                tbHttpCookie.Text = account.Cookie;
                tbUserAgent.Text = account.UserAgent;
                tbPlayerUserAgent.Text = account.PlayerUserAgent;
                tbHttpProxy.Text = account.HttpProxy;
                // Only the first character is checked: "GET" selects Items[0], while "POST" or an
                // empty string (where FirstOrDefault gives '\0') selects Items[1].
                cbRequestMethod.SelectedItem = account.RequestMethod.FirstOrDefault() != 'G' ? cbRequestMethod.Items[1] : cbRequestMethod.Items[0];
                // PosterPath is kept even when empty, so an account with no logo is saved back
                // without one unless a poster is picked.
                PosterPath = account.Logo;
                if (PosterPath.IsNotEmpty())
                {
                    // The image is decoded on a worker thread; UI elements can only be touched
                    // back on the dispatcher, so the swap from placeholder to image happens inside
                    // InvokeOnUI.
                    Task.Run(async () =>
                    {
                        var poster = await PosterPath.LoadImage();
                        DispatcherHelper.InvokeOnUI(() =>
                        {
                            PosterImage.Source = poster;
                            PosterImage.Visibility = Visibility.Visible;
                            ViewboxPoster.Visibility = Visibility.Collapsed;
                        });
                    });
                }
            }
            else
            {
                // A new account starts on the second item, the same one an existing account gets
                // when its method does not start with 'G'.
                cbRequestMethod.SelectedItem = cbRequestMethod.Items[1];
            }


        }

        /// <summary>
        /// Each command wraps one of the methods below, and each of those methods sets a single
        /// text box to an empty string.
        /// </summary>
        public IRelayCommand NameBoxClearCommand { get; }
        public IRelayCommand AddressBoxClearCommand { get; }
        public IRelayCommand SnBoxClearCommand { get; }
        public IRelayCommand DeviceIdBoxClearCommand { get; }
        public IRelayCommand DeviceId2BoxClearCommand { get; }
        public IRelayCommand FirmwareBoxClearCommand { get; }
        public IRelayCommand StbModelBoxClearCommand { get; }
        public IRelayCommand TimeZoneBoxClearCommand { get; }
        public IRelayCommand HeadersBoxClearCommand { get; }
        public IRelayCommand CookieBoxClearCommand { get; }
        public IRelayCommand UserAgentBoxClearCommand { get; }
        public IRelayCommand PlayerUserAgentBoxClearCommand { get; }
        public IRelayCommand HttpProxyBoxClearCommand { get; }
        
        /// <summary>
        /// Raised by both the close icon and the No button; the dialog never closes itself, so the
        /// host must handle it.
        /// </summary>
        public event EventHandler CancelClick;
        /// <summary>
        /// Raised only after validation passes, carrying the newly built Account.
        /// </summary>
        public event belreren.Events.AccountEventHandler OkClick;
        /// <summary>
        /// Path of the chosen logo image. It is empty after a reset to the default poster, copied
        /// into Account.Logo on Yes, and compared in the async load callback to drop results that
        /// are out of date.
        /// </summary>
        private string PosterPath { get; set; }

        public void NameBoxClear()
        {
            tbName.Text = string.Empty;
        }

        public void AddressBoxClear()
        {
            tbAddress.Text = string.Empty;
        }
        public void SnBoxClear()
        {
            tbSerialNumber.Text = string.Empty;
        }
        public void DeviceIdBoxClear()
        {
            tbDeviceId.Text = string.Empty;
        }
        public void DeviceId2BoxClear()
        {
            tbDeviceId2.Text = string.Empty;
        }
        public void FirmwareBoxClear()
        {
            tbFirmware.Text = string.Empty;
        }
        public void StbModelBoxClear()
        {
            tbStbModel.Text = string.Empty;
        }
        public void HeadersBoxClear()
        {
            tbHttpHeaders.Text = string.Empty;
        }
        public void CookieBoxClear()
        {
            tbHttpCookie.Text = string.Empty;
        }
        public void TimeZoneBoxClear()
        {
            tbTimeZone.Text = string.Empty;
        }

        public void UserAgentBoxClear()
        {
            tbUserAgent.Text = string.Empty;
        }

        public void PlayerUserAgentBoxClear()
        {
            tbPlayerUserAgent.Text = string.Empty;
        }

        public void HttpProxyBoxClear()
        {
            tbHttpProxy.Text = string.Empty;
        }
        private void Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CancelClick?.Invoke(this, new EventArgs());
        }

        private void Grid_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Gives the page keyboard focus once its grid has loaded.
            Focus();
        }

        private void Yes_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // When MacHidden is the visible box, the user's latest edits live there, so they are
            // copied into MacUnmask before it is read; otherwise macAddress could hold a value
            // from before the last toggle.
            if (MacHidden.Visibility == Visibility.Visible)
            {
                MacUnmask.Text = MacHidden.Text;
            }
            
            var macAddress = MacUnmask.Text;

            string message = null;
            // The checks run in order (name, portal address, MAC) and only the first failure is
            // reported. message stays null when all three pass.
            if (tbName.Text.IsEmpty())
            {
                message = LanguageManager.GetLanguageValue("Play_Tips_ShowMac_ChangeChannelGroup_Name");
            }
            else if (!tbAddress.Text.IsValidPortal())
            {
                message = LanguageManager.GetLanguageValue("Play_Tips_ShowMac_ChangeChannelGroup_Url");
            }
            else if (!macAddress.IsValidMac())
            {
                message = LanguageManager.GetLanguageValue("Play_Tips_ShowMac_ChangeChannelGroup_Mac");
            }
            // On failure the YesNo panel is reused as a notice: the message becomes the
            // DataContext, No is relabelled as OK, and Yes is hidden. The method then returns
            // without raising OkClick.
            if (!message.IsEmpty())
            {
                DispatcherHelper.CheckInvokeOnUI(() => {
                    DataContext = message;
                    YesNo.Visibility = Visibility.Visible;
                    No.Content = LanguageManager.GetLanguageValue("Global_OK");
                    Yes.Visibility = Visibility.Hidden;
                });
                return;
            }
            // The method string is taken from the selected ComboBoxItem's Content. If it is empty,
            // "GET" is used, so the Account always carries a method.
            var requestMethod= ((ComboBoxItem)cbRequestMethod.SelectedItem).Content as string;
            if (requestMethod.IsEmpty())
            {
                requestMethod = "GET";
            }
            // Text box values are copied unchanged, with no trimming. Username and Password are
            // always empty here.
            var account = new Account
            {
                Name = tbName.Text,
                Logo = PosterPath,
                Address = tbAddress.Text,
                Mac = macAddress,
                Username = string.Empty,
                Password = string.Empty,
                SerialNumber = tbSerialNumber.Text,
                DeviceID = tbDeviceId.Text,
                DeviceID2 = tbDeviceId2.Text,
                Firmware = tbFirmware.Text,
                StbModel = tbStbModel.Text,
                TimeZone=tbTimeZone.Text,
                UserAgent = tbUserAgent.Text,
                PlayerUserAgent = tbPlayerUserAgent.Text,
                Headers = tbHttpHeaders.Text,
                Cookie = tbHttpCookie.Text,
                HttpProxy = tbHttpProxy.Text,
                RequestMethod=requestMethod
            };
            // The second argument of AccountEventArgs is passed as null from this dialog.
            OkClick?.Invoke(this, new belreren.Events.AccountEventArgs(account, null));
        }

        /// <summary>
        /// Cancels exactly as the close icon does, whether the panel is showing a question or a
        /// validation notice.
        /// </summary>
        private void No_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CancelClick?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Toggles which MAC box is visible. Before hiding a box, its text is copied into the other
        /// one (into both Text and Password for MacHidden) so the value survives the swap. The icon
        /// and button height change with the state (16 when MacHidden shows, 12 otherwise), and
        /// focus moves to the newly visible box with the caret at the end of its text.
        /// </summary>
        private void RevealButtonMac_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (MacHidden.Visibility != Visibility.Visible)
            {
                MacHidden.Text = MacUnmask.Text;
                MacHidden.Password = MacUnmask.Text;
                MacHidden.Visibility = Visibility.Visible;
                MacUnmask.Visibility = Visibility.Collapsed;
                RevealPathIcon.Data = (Geometry)FindResource("Icon_EyeOpen");
                RevealButtonMac.Height=16;
                MacHidden.Focusable = true;
                MacHidden.Focus();
                MacHidden.SelectionStart = MacHidden.Text.Length;
            }
            else
            {
                MacUnmask.Text = MacHidden.Text;
                MacUnmask.Visibility = Visibility.Visible;
                MacHidden.Visibility = Visibility.Collapsed;
                RevealPathIcon.Data = (Geometry)FindResource("Icon_EyeClose");
                RevealButtonMac.Height = 12;
                MacUnmask.Focusable = true;
                MacUnmask.Focus();
                MacUnmask.SelectionStart = MacUnmask.Text.Length;
            }
        }

        private void RevealButtonMac_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Hover and leave only swap the button background between two brushes looked up from
            // resources.
            RevealButtonMac.Background = (SolidColorBrush)FindResource("AccentColor4");
        }

        private void RevealButtonMac_OnMouseLeave(object sender, MouseEventArgs e)
        {
            RevealButtonMac.Background = (Brush)FindResource("ShowButtonBg");
        }

        private void DefaultPosterButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Clearing PosterPath also makes any poster load still in progress from the file
            // dialog skip its update, because its path no longer matches.
            PosterPath = string.Empty;
            PosterImage.Source = null;
            PosterImage.Visibility = Visibility.Collapsed;
            ViewboxPoster.Visibility = Visibility.Visible;
        }

        private void PosterButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {

            // Only one file can be picked; the title and image filter come from the language
            // resources.
            var openFileDialog = new VistaOpenFileDialog
            {
                Multiselect = false,
                Title = LanguageManager.GetLanguageValue("Account_PosterSeclect"),
                RestoreDirectory = true,
                Filter = LanguageManager.GetLanguageValue("Account_PosterSeclect_ImageFilter")
            };
            // The dialog is owned by AppSettings.Main. Any result other than true, whether a
            // cancel or null, leaves the current poster in place.
            if (openFileDialog.ShowDialog(AppSettings.Main) == true)
            {
                // PosterPath is set before loading starts, so a later pick or reset can replace it
                // while this load is still running.
                PosterPath = openFileDialog.FileName;
                Task.Run(async () =>
                {
                    var poster = await openFileDialog.FileName.LoadImage();
                    DispatcherHelper.InvokeOnUI(() =>
                    {
                        // A poster chosen or reset since then keeps the screen.
                        if (!PosterPath.EqualsFast(openFileDialog.FileName)) return;
                        PosterImage.Source = poster;
                        PosterImage.Visibility = Visibility.Visible;
                        ViewboxPoster.Visibility = Visibility.Collapsed;
                    });
                });

            }
        }
        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The link's absolute URI is opened through the shell, which hands it to the system's
            // default handler.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            // Marking the event handled stops the hosting navigation container from also trying to
            // navigate to the link.
            e.Handled = true;
        }

    }
}
