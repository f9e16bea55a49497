using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using libmpv.Collections;
using libmpv.Extensions;
using belreren.Classes;
using belreren.Controls.MessageBox;
using belreren.Language;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.Native;
using belreren.Pages.VideoPlayer;

namespace belreren
{
    /// <summary>
    /// What the player screen (LocalPlayer) asks of the window, and the ways it opens: an account
    /// from the list, or a file or URL given on the command line.
    /// </summary>
    public partial class MainWindow
    {
        private ScreenState _screenState = ScreenState.Normal;
        private Rect _normalBounds;

        public IntPtr HWnd => new WindowInteropHelper(this).Handle;

        /// <summary>
        /// Puts the window in state, or back to normal when it is out of normal already (the page's
        /// Esc and S leave picture-in-picture through the fullscreen switch); returns the state it
        /// is in then.
        /// </summary>
        public static ScreenState SwitchState(ScreenState state)
        {
            var window = AppSettings.Main;
            var next = window._screenState != ScreenState.Normal ? ScreenState.Normal : state;
            if (window._screenState == ScreenState.Normal)
            {
                window._normalBounds = new Rect(window.Left, window.Top, window.Width, window.Height);
            }
            window.WindowState = WindowState.Normal;
            switch (next)
            {
                case ScreenState.Fullscreen:
                    window.Topmost = false;
                    window.WindowStyle = WindowStyle.None;
                    window.ResizeMode = ResizeMode.NoResize;
                    window.WindowState = WindowState.Maximized;
                    break;
                case ScreenState.PiP:
                    // A small borderless window that stays on top in the corner of the work area;
                    // the player's grip resizes it.
                    var area = SystemParameters.WorkArea;
                    window.Topmost = true;
                    window.WindowStyle = WindowStyle.None;
                    window.ResizeMode = ResizeMode.NoResize;
                    window.Width = 480;
                    window.Height = 270;
                    window.Left = area.Right - window.Width - 16;
                    window.Top = area.Bottom - window.Height - 16;
                    break;
                default:
                    window.Topmost = false;
                    window.WindowStyle = WindowStyle.SingleBorderWindow;
                    window.ResizeMode = ResizeMode.CanResize;
                    window.Left = window._normalBounds.Left;
                    window.Top = window._normalBounds.Top;
                    window.Width = window._normalBounds.Width;
                    window.Height = window._normalBounds.Height;
                    break;
            }
            window._screenState = next;
            return next;
        }

        /// <summary>
        /// Keeps the display and the system awake while the player screen is open.
        /// </summary>
        public static void DisableScreenSaver()
        {
            SetThreadExecutionState(ExecutionState.EsContinuous | ExecutionState.EsDisplayRequired | ExecutionState.EsSystemRequired);
        }

        /// <summary>
        /// Leaves the whole window to the page in MainFrame.
        /// </summary>
        public static void HideContent()
        {
            AppSettings.Main.AccountsPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The first command-line argument: a playlist file opens its list, any other file or a
        /// URL plays as the page's single entry.
        /// </summary>
        public async void OpenArgument(string argument)
        {
            ISafeDictionary<string, List<M3UEntry>> liveData;
            if (!argument.IsHttp() && IsPlaylistFile(argument))
            {
                liveData = await LoadPlaylistAsync(argument, null, null, null, null);
                if (liveData == null)
                {
                    return;
                }
            }
            else
            {
                var entry = new M3UEntry
                {
                    Title = argument.IsHttp() ? argument : argument.SafeFileName(),
                    Url = argument,
                    LogoSize = AppSettings.ConfigMng.Instance.LogoSize,
                    LogoVisible = AppSettings.ConfigMng.Instance.IsLogo ? Visibility.Visible : Visibility.Collapsed,
                    UrlType = UrlTypeEnum.Clipboard
                };
                liveData = new SafeDictionary<string, List<M3UEntry>> { { LocalPlayer.entryString, new List<M3UEntry> { entry } } };
            }
            ShowPage(new LocalPlayer(null, null, liveData));
        }

        /// <summary>
        /// A file whose text starts with the M3U header.
        /// </summary>
        private static bool IsPlaylistFile(string path)
        {
            try
            {
                using (var reader = new StreamReader(path))
                {
                    var head = new char[16];
                    var count = reader.Read(head, 0, head.Length);
                    return new string(head, 0, count).TrimStart().StartsWith("#" + M3UTag.Header, StringComparison.OrdinalIgnoreCase);
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The favourites and hidden groups the player keeps for the account (Database), read
        /// into data.
        /// </summary>
        private static async Task<PlaylistData> ReadAccountListsAsync(Account account, PlaylistData data)
        {
            var fileName = account.Name.GetSafeFileName('_');
            data.FavoriteEntry = await Database.ReadFavoritesFromFileAsync(fileName);
            data.HideGroupList = await Database.ReadHideGroupFromFileAsync(fileName);
            return data;
        }

        /// <summary>
        /// A playlist (a file, or a URL read with the account's user agent, headers, cookie and
        /// proxy) grouped as LocalPlayer lists it (AddGroupsEntry). Null, after telling the user,
        /// when it cannot be read or holds no entry.
        /// </summary>
        private static async Task<ISafeDictionary<string, List<M3UEntry>>> LoadPlaylistAsync(string address, string userAgent, string headers, string cookie, string httpProxy)
        {
            var playlist = address.IsHttp()
                ? await M3UFile.Instance.LoadFromUrlAsync(address, userAgent.IfEmpty(AppSettings.AppUserAgent), headers, cookie, CancellationToken.None, httpProxy)
                : await M3UFile.Instance.LoadFromFileAsync(address, CancellationToken.None);
            if (playlist == null || AppSettings.TotalChannels == 0)
            {
                MessageBoxShow.ShowError(LanguageManager.GetLanguageValue("PlaylistNotLoaded"));
                return null;
            }
            LocalPlayer.AddGroupsEntry(playlist);
            return playlist;
        }

        [DllImport("kernel32.dll")]
        private static extern ExecutionState SetThreadExecutionState(ExecutionState flags);
    }
}
