using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using libmpv.Extensions;
using belreren.Classes;
using belreren.Extensions;
using belreren.Helpers;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;
using belreren.Pages.Other;
using static belreren.AppSettings;

namespace belreren.Pages.VideoPlayer
{
    /// <summary>
    /// The lists and their categories, the background loads that fill them, and the menu
    /// commands.
    /// </summary>
    public partial class LocalPlayer
    {
        /// <summary>
        /// The liveData key of a single file or URL given on the command line: the page plays it
        /// when it loads.
        /// </summary>
        public const string entryString = "entry";

        /// <summary>
        /// The key of the list that holds every live channel; "*" is the portals' all-genres id.
        /// </summary>
        private const string allCategoryString = "*";

        public MagEpgItem EpgNotification
        {
            get { return _epgNotification; }
            set
            {
                _epgNotification = value;
                RaisePropertyChanged(nameof(EpgNotification));
            }
        }

        private void DispatchIfNecessary(Action action)
        {
            DispatcherHelper.CheckInvokeOnUI(action);
        }

        private static void SetEntryIndex(M3UEntry entry, int index)
        {
            entry.Index = index;
        }

        /// <summary>
        /// Fades a list in after its category changed.
        /// </summary>
        private void AnimationTabItem(DataGrid dataGrid)
        {
            dataGrid.BeginAnimation(OpacityProperty, new DoubleAnimation(0d, 1d, _thicknessDuration));
        }

        #region Lists

        /// <summary>
        /// Shows a playlist's list in the live tab: its groups (isGroup), which BackCategory_Click
        /// returns to, or its channels. Called on the UI thread by the constructor.
        /// </summary>
        public void InitializePlaylist(List<M3UEntry> data, bool isGroup, bool isFavorite = false, bool isInitialize = false)
        {
            if (data == null || data.Count == 0)
            {
                return;
            }
            data.ForEachEnumerable(SetEntryIndex, 1);
            if (isGroup)
            {
                data.ForEachEnumerable(SetFolderLogo);
                _liveCategory = data;
                ((MenuItem)LiveDataGrid.ContextMenu.Items[4]).Visibility = _hideGroups.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                data = data.FindAll(entry => !_hideGroups.Contains(entry.Group));
            }
            _liveCollectionEntry.ReplaceRange(data);
        }

        private void SetFolderLogo(M3UEntry entry)
        {
            entry.Logo = _fileFolderBitmapLogo;
            entry.LogoSize = ConfigMng.Instance.LogoSize;
            entry.LogoVisible = IsLogoEnabled ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// A portal's categories (XtreamCategory, MagCategory or MagGenre) as folder entries: an
        /// entry without Url opens its category by Id.
        /// </summary>
        private List<M3UEntry> CategoryEntries(IList categories, UrlTypeEnum urlType)
        {
            var entries = new List<M3UEntry>(categories.Count);
            foreach (var category in categories)
            {
                string id;
                string title;
                switch (category)
                {
                    case XtreamCategory xtream:
                        id = xtream.category_id.ToString();
                        title = xtream.category_name;
                        break;
                    case MagCategory mag:
                        id = mag.id;
                        title = mag.title;
                        break;
                    case MagGenre genre:
                        id = genre.id;
                        title = genre.title;
                        break;
                    case M3UEntry entry:
                        entries.Add(entry);
                        continue;
                    default:
                        continue;
                }
                var folder = new M3UEntry { Index = entries.Count + 1, Id = id, Title = title, Group = title, UrlType = urlType };
                SetFolderLogo(folder);
                entries.Add(folder);
            }
            return entries;
        }

        /// <summary>
        /// The live categories, less the hidden groups; all of them are kept for
        /// BackCategory_Click.
        /// </summary>
        private Task<List<M3UEntry>> LoadLiveGenre(IList genres)
        {
            var entries = CategoryEntries(genres, UrlTypeEnum.Live);
            _liveCategory = entries;
            DispatchIfNecessary(() => ((MenuItem)LiveDataGrid.ContextMenu.Items[4]).Visibility = _hideGroups.Count > 0 ? Visibility.Visible : Visibility.Collapsed);
            return Task.FromResult(entries.FindAll(entry => !_hideGroups.Contains(entry.Group)));
        }

        private Task<List<M3UEntry>> LoadVodCategories(IList categories)
        {
            var entries = CategoryEntries(categories, UrlTypeEnum.Vod);
            _vodCategory = new List<M3UEntry>(entries);
            _modeVod = 1;
            DispatchIfNecessary(() => BackVodCategory.IsEnabled = true);
            return Task.FromResult(entries);
        }

        private Task<List<M3UEntry>> LoadSeriesCategories(IList categories)
        {
            var entries = CategoryEntries(categories, UrlTypeEnum.Series);
            _modeSeries = 1;
            _seriesCategoryDict[_modeSeries] = new List<M3UEntry>(entries);
            DispatchIfNecessary(() => BackSeriesCategory.IsEnabled = true);
            return Task.FromResult(entries);
        }

        /// <summary>
        /// The account's favourites, kept by Database as MagChannel records.
        /// </summary>
        private Task<List<M3UEntry>> LoadFavorite(IList favorite)
        {
            var entries = new List<M3UEntry>(favorite.Count);
            foreach (MagChannel channel in favorite)
            {
                entries.Add(new M3UEntry
                {
                    Index = entries.Count + 1,
                    Title = channel.name,
                    Url = channel.cmd,
                    LogoUrl = channel.logo,
                    Id = channel.id,
                    GenreId = channel.tv_genre_id,
                    UseHttpTmpLink = channel.use_http_tmp_link,
                    LogoSize = ConfigMng.Instance.LogoSize,
                    LogoVisible = IsLogoEnabled && AccountType != PortalType.Playlist ? Visibility.Visible : Visibility.Collapsed,
                    FavoriteVisibility = Visibility.Visible,
                    IsFavorite = true,
                    UrlType = UrlTypeEnum.Live
                });
            }
            if (entries.Count > 0)
            {
                DispatchIfNecessary(() => FavoriteTabItem.Visibility = Visibility.Visible);
            }
            if (IsLogoEnabled)
            {
                _ = AsyncEnumerableExtensions.ParallelForEachAsync(entries, (entry, ct) => new LogoLoadContext { Entry = entry, CancelToken = ct, Owner = this }.LoadLogoAsync(), _threadCount, CancellationToken.None);
            }
            return Task.FromResult(entries);
        }

        /// <summary>
        /// Downloads the logos still missing in one list, a few at a time.
        /// </summary>
        private Task UpdateLogo(UrlTypeEnum urlType, CancellationToken token)
        {
            var entries = urlType switch
            {
                UrlTypeEnum.Live => _liveCollectionEntry,
                UrlTypeEnum.Vod => _vodCollectionEntry,
                UrlTypeEnum.Series => _seriesCollectionEntry,
                _ => _favoriteCollectionEntry
            };
            var pending = new List<M3UEntry>(entries).FindAll(entry => entry.Logo == null && entry.LogoUrl.IsNotEmpty());
            return AsyncEnumerableExtensions.ParallelForEachAsync(pending, (entry, ct) => new LogoLoadContext { Entry = entry, CancelToken = ct, Owner = this }.LoadLogoAsync(), _threadCount, token);
        }

        private void PlaySelected_Click(object sender, RoutedEventArgs e)
        {
            PlaySelectedCurrent();
        }

        private void HideGroup_Click(object sender, RoutedEventArgs e)
        {
            HideSelectedLiveGroup();
        }

        /// <summary>
        /// Brings the hidden groups back and forgets them.
        /// </summary>
        private void ShowHiddenGroups_Click(object sender, RoutedEventArgs e)
        {
            _hideGroups.Clear();
            Database.DeleteHideGroupFile(AccountName.GetSafeFileName('_'));
            ((MenuItem)sender).Visibility = Visibility.Collapsed;
            if (LiveTabItem.IsSelected)
            {
                BackCategory_Click(sender, e);
            }
        }

        #endregion

        #region Categories

        /// <summary>
        /// Opens a live category, asking the parental PIN first for a protected one
        /// (CategoryOpenStateMachine).
        /// </summary>
        private void LiveItemSelected(string genre, string genreName)
        {
            var stateMachine = new CategoryOpenStateMachine
            {
                Builder = AsyncVoidMethodBuilder.Create(),
                Owner = this,
                Genre = genre,
                GenreName = genreName,
                State = -1
            };
            stateMachine.Builder.Start(ref stateMachine);
        }

        /// <summary>
        /// Opens a VOD category (or, on a MAG portal, a deeper level) in the background
        /// (VodLoadContext); a list loaded before comes from _vodDict.
        /// </summary>
        private async void VodItemSelected(string categoryId, string categoryName, int mode)
        {
            var context = new VodLoadContext { Owner = this, CategoryId = categoryId, CategoryName = categoryName };
            if (_logoCancelToken != null && !_logoCancelToken.IsCancellationRequested)
            {
                _logoCancelToken.Cancel(false);
                await Task.Delay(100);
                // A newer call's live source, made during the delay, stays.
                if (_logoCancelToken != null && _logoCancelToken.IsCancellationRequested)
                {
                    _logoCancelToken.Dispose();
                    _logoCancelToken = null;
                }
            }
            if (FilterText.IsNotEmpty())
            {
                SearchBoxClear();
            }
            if (categoryName.IsNotEmpty())
            {
                NotificationMessage = StringExtensions.FastConcat(new string[] { _playerCategoryString, LocalizedText.alh(-147275033), categoryName });
            }
            if (_magCancelToken != null && !_magCancelToken.IsCancellationRequested)
            {
                _magCancelToken.Cancel(false);
                await Task.Delay(100);
                _magCancelToken?.Dispose();
            }
            _magCancelToken = new CancellationTokenSource();
            _logoCancelToken = new CancellationTokenSource();
            context.WaitPage = new PleaseWait();
            context.WaitPage.CancelClick += context.OnCancelClick;
            AddPage(context.WaitPage);
            _vodCollectionEntry.Clear();
            // The first level is cached under the category name; deeper ones under the name of
            // the level above followed by their own.
            if (mode <= 1)
            {
                CurrentVodName = categoryName;
                context.CacheKey = categoryName;
            }
            else
            {
                context.CacheKey = CurrentVodName + categoryName;
            }
            await Task.Run(context.LoadAsync, _magCancelToken.Token);
        }

        /// <summary>
        /// The background part of VodItemSelected: VodLoadStateMachine with its fields.
        /// </summary>
        private sealed partial class VodLoadContext
        {
            public LocalPlayer Owner;

            public PleaseWait WaitPage;

            /// <summary>
            /// The key in _vodDict.
            /// </summary>
            public string CacheKey;

            public string CategoryId;

            public string CategoryName;

            internal Task LoadAsync()
            {
                var stateMachine = new VodLoadStateMachine { Builder = AsyncTaskMethodBuilder.Create(), Context = this, State = -1 };
                stateMachine.Builder.Start(ref stateMachine);
                return stateMachine.Builder.Task;
            }

            internal void OnCancelClick(object sender, RoutedEventArgs e)
            {
                Owner._magCancelToken?.Cancel(false);
                WaitPage.IsArcsActive = false;
                Owner.RemovePage();
            }

            internal partial struct VodLoadStateMachine
            {
                public int State;

                public AsyncTaskMethodBuilder Builder;

                public PlaylistHolder Result;

                public VodLoadContext Context;

                private TaskAwaiter DelayAwaiter;

                private TaskAwaiter<PlaylistData> PlaylistAwaiter;
            }
        }

        /// <summary>
        /// What LiveItemSelected's state machine hands its background load.
        /// </summary>
        private sealed class LiveLoadContext
        {
            public LocalPlayer Owner;

            public PleaseWait WaitPage;

            /// <summary>
            /// The category id.
            /// </summary>
            public string CategoryId;

            /// <summary>
            /// The back button's visibility once the channels show (collapsed for a dropped
            /// playlist).
            /// </summary>
            public Visibility BackVisibility;

            /// <summary>
            /// Whether favourites exist to mark in the list.
            /// </summary>
            public bool HasFavorites;

            internal void OnCancelClick(object sender, RoutedEventArgs e)
            {
                Owner._magCancelToken?.Cancel(false);
                WaitPage.IsArcsActive = false;
                Owner.RemovePage();
            }

            /// <summary>
            /// The category's channels: from the groups loaded with the account, else from its
            /// portal.
            /// </summary>
            internal async Task LoadAsync()
            {
                var token = Owner._magCancelToken.Token;
                if (!Owner._liveDict.TryGetValue(CategoryId, out var entries) || entries == null || entries.Count == 0)
                {
                    PlaylistData playlist = null;
                    if (Owner.AccountType == PortalType.UserPass)
                    {
                        playlist = await PortalClient.GetInstance().LoadLivePlaylistAsync(CategoryId, token);
                    }
                    else if (Owner.AccountType == PortalType.Mac)
                    {
                        playlist = await MagClient.GetInstance().LoadPlaylistAsync(CategoryId, token);
                    }
                    entries = playlist?.Entry as List<M3UEntry>;
                    if (entries != null && entries.Count > 0 && !token.IsCancellationRequested)
                    {
                        Owner._liveDict[CategoryId] = entries;
                    }
                }
                entries?.ForEachEnumerable(SetEntryIndex, 1);
                await DispatcherHelper.InvokeAsyncOnUI(() =>
                {
                    if (entries != null && entries.Count > 0 && !token.IsCancellationRequested)
                    {
                        if (HasFavorites)
                        {
                            foreach (var entry in entries)
                            {
                                entry.IsFavorite = Owner._favoriteCollectionEntry.AnyEnumerable(favorite => favorite.Id == entry.Id && favorite.Title == entry.Title);
                            }
                        }
                        Owner._liveCollectionEntry.ReplaceRange(entries, token);
                        Owner.AnimationTabItem(Owner.LiveDataGrid);
                        Owner.BackLiveCategory.Visibility = BackVisibility;
                        Owner.LiveSourceCollectionView.Refresh();
                        Owner.LiveDataGrid.ScrollIntoView(entries[0]);
                    }
                    WaitPage.IsArcsActive = false;
                    Owner.RemovePage();
                    if (Owner.RightPanel.Visibility != Visibility.Visible)
                    {
                        Owner.ClickTogglePlaylist();
                    }
                });
                if (Owner.IsLogoEnabled && Owner._logoCancelToken != null && !Owner._logoCancelToken.IsCancellationRequested)
                {
                    await Owner.UpdateLogo(UrlTypeEnum.Live, Owner._logoCancelToken.Token);
                }
            }
        }

        /// <summary>
        /// What SeriesItemSelected hands its background load.
        /// </summary>
        private sealed class SeriesLoadContext
        {
            public LocalPlayer Owner;

            public PleaseWait WaitPage;

            /// <summary>
            /// The key in _seriesDict.
            /// </summary>
            public string CacheKey;

            /// <summary>
            /// The id of the category or series to open.
            /// </summary>
            public string CategoryId;

            public int Mode;

            public string CategoryName;

            /// <summary>
            /// The series id, or on a MAG portal the stream type.
            /// </summary>
            public string SeriesId;

            internal void OnCancelClick(object sender, RoutedEventArgs e)
            {
                Owner._magCancelToken?.Cancel(false);
                WaitPage.IsArcsActive = false;
                Owner.RemovePage();
            }

            /// <summary>
            /// Mode is the series level: 1 the series of a category, then a series' episodes
            /// (Xtream: level 2). A MAG portal lists its series' seasons at level 2 and the chosen
            /// season's episodes at 3: its client gives a series with its episode numbers
            /// (Series), so the series is its one season.
            /// </summary>
            internal async Task LoadAsync()
            {
                var handler = new SeriesResultHandler { context = this };
                var token = Owner._magCancelToken.Token;
                if (Owner._seriesDict.TryGetValue(CacheKey, out handler.entries) && handler.entries != null && handler.entries.Count > 0)
                {
                    handler.playlist = new PlaylistData(null, handler.entries, null, null, null, Owner.AccountType, null, null);
                }
                else if (Owner.AccountType == PortalType.UserPass)
                {
                    handler.playlist = await PortalClient.GetInstance().LoadPlaylistByCategoryAsync(CategoryId, Mode, token);
                }
                else if (Owner.AccountType == PortalType.Mac)
                {
                    handler.playlist = Mode <= 1 ? await MagClient.GetInstance().LoadPlaylistByIdAsync(CategoryId, token) : new PlaylistData(null, SeasonEntries(), null, null, null, PortalType.Mac, null, null);
                }
                handler.hasEntries = handler.playlist?.Entry != null && handler.playlist.Entry.Count > 0;
                await DispatcherHelper.InvokeAsyncOnUI(handler.ApplySeriesResult);
                if (handler.hasEntries && Owner.IsLogoEnabled && Owner._logoCancelToken != null && !Owner._logoCancelToken.IsCancellationRequested)
                {
                    await handler.ProcessSeriesLogosAsync();
                }
            }

            /// <summary>
            /// The chosen MAG series as its own season (level 2), or the chosen season's episodes:
            /// Id the episode number its link names.
            /// </summary>
            private List<M3UEntry> SeasonEntries()
            {
                var entries = new List<M3UEntry>();
                var parent = Owner._seriesCategoryDict.TryGetValue(Mode, out var level) && level != null ? level.Find(entry => entry.Id == CategoryId) : null;
                if (parent == null)
                {
                    return entries;
                }
                if (Mode == 2)
                {
                    entries.Add(parent.Clone());
                    return entries;
                }
                foreach (var episode in parent.Series ?? Array.Empty<int>())
                {
                    var entry = parent.Clone();
                    entry.Index = entries.Count + 1;
                    entry.Title = StringExtensions.FastConcat(parent.Title, " ", episode.ToString());
                    entry.Id = episode.ToString();
                    entry.Series = null;
                    entries.Add(entry);
                }
                return entries;
            }
        }

        /// <summary>
        /// One series entry whose logo SeriesResultHandler loads on the UI thread.
        /// </summary>
        private sealed class SeriesItemContext
        {
            public M3UEntry Entry;

            public SeriesResultHandler Handler;

            internal async void LoadLogo()
            {
                var owner = Handler.context.Owner;
                if (Entry.Logo == null && Entry.LogoUrl.IsNotEmpty())
                {
                    Entry.Logo = await Entry.LogoUrl.DownloadRemoteImageAsync(owner._stbUserAgent, owner._logoCancelToken?.Token ?? CancellationToken.None) ?? owner._notAvailableBitmapLogo;
                }
            }
        }

        /// <summary>
        /// A playlist file dropped on the page, loaded in the background (DroppedFilesContext).
        /// </summary>
        private sealed class DropContext
        {
            public PleaseWait WaitPage;

            public ChosenFile DroppedFile;

            internal void OnCancelClick(object sender, RoutedEventArgs e)
            {
                DroppedFile.Context.Player._magCancelToken?.Cancel(false);
                WaitPage.IsArcsActive = false;
                DroppedFile.Context.Player.RemovePage();
            }

            internal async Task LoadAsync()
            {
                var player = DroppedFile.Context.Player;
                var playlist = await M3UFile.Instance.LoadFromFileAsync(DroppedFile.FilePath, player._magCancelToken.Token);
                if (playlist != null)
                {
                    AddGroupsEntry(playlist);
                }
                await DispatcherHelper.InvokeAsyncOnUI(() =>
                {
                    var groups = false;
                    if (playlist != null && playlist.Count > 0)
                    {
                        player._liveDict = playlist;
                        groups = playlist.TryGetValue(M3UFile.GroupsName, out var entries);
                        player.InitializePlaylist(groups ? entries : playlist.FirstValue(), groups);
                    }
                    new LiveVodVisibilityToggler { visible = groups, context = this }.UpdateLiveVodTabs();
                    WaitPage.IsArcsActive = false;
                    player.RemovePage();
                });
            }
        }

        /// <summary>
        /// Adds the list of a playlist's groups under M3UFile.GroupsName: one folder entry per
        /// group, opened by LiveItemSelected with the group's name as its Id.
        /// </summary>
        public static void AddGroupsEntry(libmpv.Collections.ISafeDictionary<string, List<M3UEntry>> playlist)
        {
            var groups = new List<M3UEntry>();
            var empty = new List<string>();
            foreach (var group in playlist)
            {
                if (group.Value != null && group.Value.Count > 0)
                {
                    groups.Add(new M3UEntry { Id = group.Key, Title = group.Key, Group = group.Key, UrlType = UrlTypeEnum.Live });
                }
                else
                {
                    empty.Add(group.Key);
                }
            }
            // An empty group (the parser's default one when every entry has a group) is dropped.
            empty.ForEach(key => playlist.Remove(key));
            // A playlist of one group opens straight on its channels.
            if (groups.Count > 1)
            {
                playlist[M3UFile.GroupsName] = groups;
            }
        }

        #endregion

        #region Menu

        private void AddEpgItem(XtreamEpgItems item)
        {
            new EpgItemBuilder { owner = this }.AddEpgItem(item);
        }

        /// <summary>
        /// A track menu item; its header is the track id the click hands the player.
        /// </summary>
        private void TrackInfoAppend(string trackType, KeyValuePair<string, string> track, bool isChecked)
        {
            var menuItem = new MenuItem { Header = track.Key, IsChecked = isChecked };
            ToolTipService.SetToolTip(menuItem, track.Value);
            switch (trackType)
            {
                case libmpv.Player.TrackType.Video:
                    menuItem.Click += VideoTrack_Click;
                    VideoTrackMenu.Items.Add(menuItem);
                    break;
                case libmpv.Player.TrackType.Audio:
                    menuItem.Click += AudioTrack_Click;
                    AudioTrackMenu.Items.Add(menuItem);
                    break;
                default:
                    menuItem.Click += SubTrack_Click;
                    SubTrackMenu.Items.Add(menuItem);
                    break;
            }
        }

        /// <summary>
        /// The crop menu's items, whose Tag is mpv's video-crop ("" for none).
        /// </summary>
        private void VideoCrop_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)sender;
            var crop = (string)menuItem.Tag;
            _player.CropVideo = crop;
            VideoCropMenu(crop);
            NotificationMessage = StringExtensions.FastConcat(_playerCropVideo, ": ", menuItem.Header.ToString());
        }

        /// <summary>
        /// Checks the crop menu item of crop.
        /// </summary>
        private void VideoCropMenu(string crop)
        {
            foreach (var item in CropMenu.Items)
            {
                if (item is MenuItem menuItem)
                {
                    menuItem.IsChecked = (string)menuItem.Tag == crop;
                }
            }
        }

        /// <summary>
        /// Key D.
        /// </summary>
        private void Deinterlace_Click(object sender, RoutedEventArgs e)
        {
            _player.IsDeinterlace = !_player.IsDeinterlace;
            DeinterlaceMenu.IsChecked = _player.IsDeinterlace;
            ConfigMng.Instance.Deinterlace = _player.IsDeinterlace;
            NotificationMessage = StringExtensions.FastConcat(_playerDeinterlace, DeinterlaceMenu.IsChecked ? " +" : " -");
        }

        /// <summary>
        /// Key A.
        /// </summary>
        private void UserInfoButton_Click(object sender, RoutedEventArgs e)
        {
            ShowUserInfo();
        }

        /// <summary>
        /// Starts recording the stream to the snapshots folder, or stops the recording.
        /// </summary>
        private void MenuRecording_Click(object sender, RoutedEventArgs e)
        {
            if (_player.IsRecording)
            {
                RecordingStop_Click(sender, e);
                return;
            }
            if (!_player.IsPlaying)
            {
                return;
            }
            if (ConfigMng.Instance.SnapshotsLocation.IsEmpty())
            {
                ConfigMng.Instance.SnapshotsLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), LocalizedText.Get(1330202340), LocalizedText.Get(1330202949));
            }
            _player.Api.SetPropertyString("stream-record", ConfigMng.Instance.SnapshotsLocation.GetCaptureFilePath("record", ".mkv"));
            MenuRecording.IsChecked = true;
            _recTimer.Start();
        }

        /// <summary>
        /// Every 2 s while recording: the menu follows the player when the recording ends with
        /// the stream.
        /// </summary>
        private void OnRecTimerOnTick(object sender, EventArgs e)
        {
            if (!_player.IsRecording)
            {
                _recTimer.Stop();
                MenuRecording.IsChecked = false;
            }
        }

        /// <summary>
        /// The wait page over the lists while the account reloads (LoadingPageStateMachine).
        /// </summary>
        private void ReloadAccountButton_Click(object sender, RoutedEventArgs e)
        {
            var stateMachine = new LoadingPageStateMachine { Builder = AsyncVoidMethodBuilder.Create(), Owner = this, State = -1 };
            stateMachine.Builder.Start(ref stateMachine);
        }

        /// <summary>
        /// Ctrl+O: files open as if dropped on the page.
        /// </summary>
        private void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new libmpv.VistaDialog.VistaOpenFileDialog { Multiselect = false, RestoreDirectory = true };
            if (dialog.ShowDialog(AppSettings.Main) == true)
            {
                DropFiles(new[] { dialog.FileName });
            }
        }

        /// <summary>
        /// Ctrl+U: the URL on the clipboard plays as a clipboard entry of the live list.
        /// </summary>
        private void OpenClipboard_Click(object sender, RoutedEventArgs e)
        {
            var url = Clipboard.ContainsText() ? Clipboard.GetText().TrimFast() : StringExtensions.Empty;
            if (url.IsEmpty())
            {
                return;
            }
            var entry = new M3UEntry
            {
                Index = _liveCollectionEntry.Count + 1,
                Title = url,
                Url = url,
                LogoSize = ConfigMng.Instance.LogoSize,
                Logo = _notAvailableBitmapLogo,
                LogoVisible = IsLogoEnabled ? Visibility.Visible : Visibility.Collapsed,
                UrlType = UrlTypeEnum.Clipboard
            };
            _liveCollectionEntry.Add(entry);
            PlayAsync(entry);
        }

        /// <summary>
        /// Ctrl+C: the address that plays.
        /// </summary>
        private void CopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            var url = _player.CurrentUrl;
            if (url.IsNotEmpty())
            {
                Clipboard.SetText(url);
            }
        }

        /// <summary>
        /// Back to the accounts list: the player stops and is freed.
        /// </summary>
        /// <param name="isExit">Every caller passes false.</param>
        private void Return(bool isExit)
        {
            if (_isReturn)
            {
                return;
            }
            _isReturn = true;
            if (_player != null)
            {
                StopButton_Click(null, new RoutedEventArgs());
                (_player as IDisposable)?.Dispose();
            }
            _mouseMoveTimer?.Stop();
            _clockTimer?.Stop();
            _recTimer?.Stop();
            if (_screenState != ScreenState.Normal)
            {
                _screenState = MainWindow.SwitchState(_screenState);
            }
            AppSettings.Main.ShowAccounts();
        }

        #endregion
    }
}
