/*
 * Presents a form for adding or editing a playlist account: name, location, user agents, HTTP
 * headers, cookie, proxy and an optional poster image. When an existing Account is passed in, its
 * values fill the form. Otherwise the form keeps its default content. Yes_Click checks the form,
 * builds a new Account and raises OkClick. Close and No raise CancelClick. Poster images are
 * loaded on a background task, and every control update is handed back through DispatcherHelper.
 * PosterPath carries the chosen logo path from the poster buttons and the constructor to the
 * Account that is built.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using libmpv.Extensions;
using libmpv.VistaDialog;
using belreren.Classes;
using belreren.Events;
using belreren.Extensions;
using belreren.Helpers;
using belreren.Language;
using belreren.Controls.MessageBox;

namespace belreren.Controls.OpenDialog
{
    public partial class AddPlaylistAccountDialog : Page
    {
        /// <summary>
        /// isEdit only selects the header text. The account argument only seeds the form, and the
        /// Account that Yes_Click raises is always a new object.
        /// </summary>
        public AddPlaylistAccountDialog(Account account, bool isEdit)
        {
            InitializeComponent();
            NameBoxClearCommand = new RelayCommand(NameBoxClear);
            UserAgentBoxClearCommand = new RelayCommand(UserAgentBoxClear);
            PlayerUserAgentBoxClearCommand = new RelayCommand(PlayerUserAgentBoxClear);
            HeadersBoxClearCommand = new RelayCommand(HeadersBoxClear);
            CookieBoxClearCommand = new RelayCommand(CookieBoxClear);
            HttpProxyBoxClearCommand = new RelayCommand(HttpProxyBoxClear);
            if (isEdit)
                TbHeader.Text = LanguageManager.GetLanguageValue("EditPlaylist");
            else
                TbHeader.Text = LanguageManager.GetLanguageValue("AddPlaylist");

            // A null account leaves every field and the poster placeholder as they are in the
            // page's markup.
            if (account != null)
            {
                tbName.Text = account.Name;
                tbLocation.Text = account.Address;
                tbUserAgent.Text = account.UserAgent;
                tbPlayerUserAgent.Text = account.PlayerUserAgent;
                tbHttpHeaders.Text = account.Headers;
                tbHttpCookie.Text = account.Cookie;
                tbHttpProxy.Text = account.HttpProxy;
                // PosterPath is set even when the logo is empty, so Yes_Click writes the same
                // value back as Logo.
                PosterPath = account.Logo;
                if (PosterPath.IsNotEmpty())
                {
                    // The image is loaded off the UI thread. The controls are then changed through
                    // the dispatcher, because WPF elements may only be touched on the thread that
                    // owns them.
                    Task.Run(async () =>
                     {
                         ImageSource posterBitmapImage = await PosterPath.LoadImage();
                         DispatcherHelper.InvokeOnUI(() =>
                         {
                             PosterImage.Source = posterBitmapImage;
                             PosterImage.Visibility = Visibility.Visible;
                             ViewboxPoster.Visibility = Visibility.Collapsed;
                         });
                     });
                }
            }
        }

        /// <summary>
        /// Each command wraps one of the clear methods below, and each of those methods sets a
        /// single text box to StringExtensions.Empty.
        /// </summary>
        public IRelayCommand NameBoxClearCommand { get; }
        public IRelayCommand UserAgentBoxClearCommand { get; }
        public IRelayCommand PlayerUserAgentBoxClearCommand { get; }
        public IRelayCommand HeadersBoxClearCommand { get; }
        public IRelayCommand CookieBoxClearCommand { get; }
        public IRelayCommand HttpProxyBoxClearCommand { get; }

        /// <summary>
        /// Private backing field behind the CancelClick accessors; it is raised by both the close
        /// handler and No_Click.
        /// </summary>
        private event EventHandler CancelClickEvent;

        public event EventHandler CancelClick
        {
            add => CancelClickEvent += value;
            remove => CancelClickEvent -= value;
        }

        /// <summary>
        /// Backing field for OkClick, which delivers the built Account in AccountEventArgs.
        /// </summary>
        private event belreren.Events.AccountEventHandler OkClickEvent;

        public event belreren.Events.AccountEventHandler OkClick
        {
            add => OkClickEvent += value;
            remove => OkClickEvent -= value;
        }

        /// <summary>
        /// Holds the current logo path. The constructor, PosterButton_OnClick and
        /// DefaultPosterButton_OnClick write it, and Yes_Click reads it. The pending poster load
        /// also compares against it.
        /// </summary>
        private string PosterPath { get; set; }

        public void NameBoxClear()
        {
            tbName.Text = StringExtensions.Empty;
        }

        public void UserAgentBoxClear()
        {
            tbUserAgent.Text = StringExtensions.Empty;
        }

        public void PlayerUserAgentBoxClear()
        {
            tbPlayerUserAgent.Text = StringExtensions.Empty;
        }

        public void HeadersBoxClear()
        {
            tbHttpHeaders.Text = StringExtensions.Empty;
        }

        public void CookieBoxClear()
        {
            tbHttpCookie.Text = StringExtensions.Empty;
        }

        public void HttpProxyBoxClear()
        {
            tbHttpProxy.Text = StringExtensions.Empty;
        }

        /// <summary>
        /// Closing the page raises the same cancel event as the No button.
        /// </summary>
        private void Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CancelClickEvent?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Gives the page keyboard focus once its grid has loaded.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            Focus();
        }

        private void ChooseButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Single-file picker limited to .m3u and .m3u8 playlists.
            VistaOpenFileDialog openFileDialog = new VistaOpenFileDialog
            {
                Multiselect = false,
                Title = "SelectPlaylistFile",
                RestoreDirectory = true,
                Filter = "SupportedFile(*.m3u,*.m3u8)|*.m3u;*.m3u8|"
            };
            if (tbLocation.Text.IsNotEmpty())
            {
                // Path.GetDirectoryName can throw on text that is not a valid path, such as some
                // URLs. The exception is swallowed, so the dialog simply opens without a starting
                // location.
                try
                {
                    openFileDialog.FileName = Path.GetDirectoryName(tbLocation.Text);
                }
                catch
                {
                }
            }
            // ShowDialog returns a nullable bool. Only true replaces the location, so a cancelled
            // picker leaves the current text unchanged.
            if (openFileDialog.ShowDialog(AppSettings.Main) == true)
            {
                tbLocation.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// The name is checked before the location, so when both are empty only the name message
        /// appears.
        /// </summary>
        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            string message = null;

            if (tbName.Text.IsEmpty())
            {
                message = LanguageManager.GetLanguageValue("UserNameEmpty");
            }
            else if (tbLocation.Text.IsEmpty())
            {
                message = LanguageManager.GetLanguageValue("URLEmpty");
            }

            // A validation message stops the method here, and no Account is built or raised.
            if (!message.IsEmpty())
            {
                DispatcherHelper.CheckInvokeOnUI(() =>
                {
                    MessageBoxShow.ShowError(message);
                });
                return;
            }

            // A fresh Account is built from the form. The login and device fields are set to empty
            // strings, and the request method is fixed to GET.
            Account account = new Account()
            {
                Name = tbName.Text,
                Logo=PosterPath,
                Address = tbLocation.Text,
                Mac = StringExtensions.Empty,
                Username = StringExtensions.Empty,
                Password = StringExtensions.Empty,
                SerialNumber = StringExtensions.Empty,
                DeviceID = StringExtensions.Empty,
                DeviceID2 = StringExtensions.Empty,
                Firmware = StringExtensions.Empty,
                StbModel = StringExtensions.Empty,
                TimeZone = StringExtensions.Empty,
                UserAgent = tbUserAgent.Text,
                PlayerUserAgent = tbPlayerUserAgent.Text,
                Headers = tbHttpHeaders.Text,
                Cookie = tbHttpCookie.Text,
                HttpProxy = tbHttpProxy.Text,
                RequestMethod = "GET"
            };

            // The second argument of AccountEventArgs is passed as null.
            OkClickEvent?.Invoke(this, new belreren.Events.AccountEventArgs(account, null));
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            CancelClickEvent?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Restores the placeholder view and empties PosterPath, so the saved Logo is empty.
        /// Because PosterPath changes, a poster load still in progress will find a mismatch and be
        /// dropped.
        /// </summary>
        private void DefaultPosterButton_OnClick(object sender, RoutedEventArgs e)
        {
            PosterPath = StringExtensions.Empty;
            PosterImage.Source = null;
            PosterImage.Visibility = Visibility.Collapsed;
            ViewboxPoster.Visibility = Visibility.Visible;
        }

        private void PosterButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Single-file picker for common image formats. Unlike the playlist picker, it is not
            // seeded with a starting path.
            VistaOpenFileDialog openFileDialog = new VistaOpenFileDialog
            {
                Multiselect = false,
                Title = "SelectPosterFile",
                RestoreDirectory = true,
                Filter = "SupportedImage(*.jpeg;*.jpg;*.png;*.gif;*.bmp;*.tif;*.tiff;*.ico)|*.jpeg;*.jpg;*.png;*.gif;*.bmp;*.tif;*.tiff;*.ico|"
            };
            if (openFileDialog.ShowDialog(AppSettings.Main) == true)
            {
                PosterPath = openFileDialog.FileName;
                // Same off-thread load and UI-thread hand-off as in the constructor. The chosen
                // path is stored before loading, so it is kept even if the load does not finish;
                // a poster chosen or reset since then keeps the screen.
                Task.Run(async () =>
                 {
                     // The image is loaded from the file name captured from the dialog, not from
                     // PosterPath, which may change before the load ends.
                     ImageSource posterBitmapImage = await openFileDialog.FileName.LoadImage();
                     DispatcherHelper.InvokeOnUI(() =>
                     {
                         // For example, if a.png is picked and then b.png, a slower load of a.png
                         // finds PosterPath equal to b.png and returns without touching the image.
                         if (!PosterPath.EqualsFast(openFileDialog.FileName)) return;
                         PosterImage.Source = posterBitmapImage;
                         PosterImage.Visibility = Visibility.Visible;
                         ViewboxPoster.Visibility = Visibility.Collapsed;
                     });
                 });
            }
        }
    }
}
