/*
 * Holds the player page's bindable state: backing fields, change-notifying properties for the
 * view, and loaders that fill the live, VOD, series and favourites collection views. Most setters
 * store the value and raise a change notification. Some also pass the value on: volume goes to the
 * player and the saved settings, and filter text goes to the selected tab's view. Three lock
 * objects guard flags that other threads may read. The Initialize methods load on a background
 * task and add the results to a view on the UI thread. FavoriteClick adds or removes an entry in
 * the favourites file, keyed by id or address.
 */
using libmpv.Collections;
using libmpv.Extensions;
using libmpv.Player;
using belreren.Classes;
using belreren.Helpers;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream;
using belreren.M3U.Xtream.Entities;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace belreren.Pages.VideoPlayer
{
    // Holds the bindable playlist data put into the view.
    public partial class LocalPlayer
    {
        #region [Fields]

        private int _modeSeries;
        private int _modeVod;
        /// <summary>
        /// Each lock guards one flag through its property below: screenshot capture, URL opening
        /// and the user-info panel. Separate locks mean a thread holding one flag never blocks
        /// access to the others.
        /// </summary>
        private readonly object _screenshotSyncLock = new object();
        private readonly object _openingSyncLock = new object();
        private readonly object _userinfoSyncLock = new object();
        private Visibility _mediaLoadedVisibility;
        private double _durationPlayer;
        private string _positionTime;
        private string _durationTime;
        private double _playerFont;
        private string _notificationMessage;
        private int _tabControlPrevIndex;
        private int _tabControlCurrIndex;
        /// <summary>
        /// These durations are readonly, so only a constructor can assign them.
        /// </summary>
        private readonly TimeSpan _opacityDuration;
        private readonly TimeSpan _translateXDuration;
        private readonly TimeSpan _translateYDuration;

        #endregion

        #region [Properties]

        private string AccountName { get; set; }

        private string CurrentVodName { get; set; }

        private string CurrentSeriesName { get; set; }

        private PortalType AccountType { get; set; }

        private RepeatModeKind RepeatMode { get; set; }

        private MagUserInfo AccountInfo { get; set; }

        private M3UEntry CurrentEntry { get; set; }

        private M3UEntry RecallEntry { get; set; }

        /// <summary>
        /// Two-level lookup: first by URL type, then by an integer key, giving an entry for each
        /// pair.
        /// </summary>
        private ISafeDictionary<UrlTypeEnum, ISafeDictionary<int, M3UEntry>> LastEntry { get; set; }

        private bool IsRepeatEnabled { get; set; }

        private bool IsLogoEnabled { get; set; }

        private bool IsInstallEvent { get; set; }

        public string HttpProxy { get; set; }

        /// <summary>
        /// Get-only, so the command can be assigned only in a constructor.
        /// </summary>
        public IRelayCommand FavoriteClickCommand { get; }

        public IRelayCommand SearchBoxClearCommand { get; }

        /// <summary>
        /// Every set raises the notification, even when the same player is assigned again.
        /// </summary>
        public IMpvPlayer Player
        {
            get { return _player; }
            set
            {
                _player = value;
                RaisePropertyChanged(nameof(Player));
            }
        }

        /// <summary>
        /// Reads and writes go through the lock, so a thread setting the flag and another reading
        /// it always see a whole, current value.
        /// </summary>
        private bool IsCaptureInProgress
        {
            get
            {
                lock (_screenshotSyncLock)
                {
                    return _isCaptureInProgress;
                }
            }
            set
            {
                lock (_screenshotSyncLock)
                {
                    _isCaptureInProgress = value;
                }
            }
        }

        private bool IsUserInfoOpen
        {
            get
            {
                lock (_userinfoSyncLock)
                {
                    return _isUserInfoOpen;
                }
            }
            set
            {
                lock (_userinfoSyncLock)
                {
                    _isUserInfoOpen = value;
                }
            }
        }

        private bool IsOpeningUrl
        {
            get
            {
                lock (_openingSyncLock)
                {
                    return _isOpeningUrl;
                }
            }
            set
            {
                lock (_openingSyncLock)
                {
                    _isOpeningUrl = value;
                }
            }
        }

        /// <summary>
        /// The setter casts to ListCollectionView, so assigning any other ICollectionView
        /// implementation throws InvalidCastException; null passes. The cast gives the loaders
        /// below AddNewItem and CommitNew.
        /// </summary>
        public ICollectionView LiveSourceCollectionView
        {
            get { return _liveSourceCollectionView; }
            set
            {
                _liveSourceCollectionView = (ListCollectionView)value;
                RaisePropertyChanged(nameof(LiveSourceCollectionView));
            }
        }

        public ICollectionView VodSourceCollectionView
        {
            get { return _vodSourceCollectionView; }
            set
            {
                _vodSourceCollectionView = (ListCollectionView)value;
                RaisePropertyChanged(nameof(VodSourceCollectionView));
            }
        }

        public ICollectionView SeriesSourceCollectionView
        {
            get { return _seriesSourceCollectionView; }
            set
            {
                _seriesSourceCollectionView = (ListCollectionView)value;
                RaisePropertyChanged(nameof(SeriesSourceCollectionView));
            }
        }

        public ICollectionView FavoriteSourceCollectionView
        {
            get { return _favoriteSourceCollectionView; }
            set
            {
                _favoriteSourceCollectionView = (ListCollectionView)value;
                RaisePropertyChanged(nameof(FavoriteSourceCollectionView));
            }
        }

        /// <summary>
        /// Only the view of the selected tab gets the filter; views of the other tabs keep whatever
        /// filter they had. If none of the live, VOD or series tabs is selected, the favourites
        /// view is filtered.
        /// </summary>
        public string FilterText
        {
            get { return _filterText; }
            set
            {
                _filterText = value;

                // Empty text removes the filter so the selected view shows all its entries again.
                if (libmpv.Extensions.StringExtensions.IsEmpty(_filterText))
                {
                    if (LiveTabItem.IsSelected)
                    {
                        LiveSourceCollectionView.Filter = null;
                    }
                    else if (VodTabItem.IsSelected)
                    {
                        VodSourceCollectionView.Filter = null;
                    }
                    else if (SeriesTabItem.IsSelected)
                    {
                        SeriesSourceCollectionView.Filter = null;
                    }
                    else
                    {
                        FavoriteSourceCollectionView.Filter = null;
                    }
                }
                else if (LiveTabItem.IsSelected)
                {
                    // The predicate reads the field _filterText when it runs, not a copy taken
                    // here. An entry stays visible when its Title contains the text in any case:
                    // with "news", a Title of "World News" matches.
                    LiveSourceCollectionView.Filter = o => libmpv.Extensions.StringExtensions.FastIndexOfIgnoreCase(((M3UEntry)o).Title, _filterText) != -1;
                }
                else if (VodTabItem.IsSelected)
                {
                    VodSourceCollectionView.Filter = o => libmpv.Extensions.StringExtensions.FastIndexOfIgnoreCase(((M3UEntry)o).Title, _filterText) != -1;
                }
                else if (SeriesTabItem.IsSelected)
                {
                    SeriesSourceCollectionView.Filter = o => libmpv.Extensions.StringExtensions.FastIndexOfIgnoreCase(((M3UEntry)o).Title, _filterText) != -1;
                }
                else
                {
                    FavoriteSourceCollectionView.Filter = o => libmpv.Extensions.StringExtensions.FastIndexOfIgnoreCase(((M3UEntry)o).Title, _filterText) != -1;
                }

                // Raised after the filter is applied, for both an empty and a non-empty value.
                RaisePropertyChanged(nameof(FilterText));
            }
        }

        public bool ToggleFullscreenState
        {
            get { return _toggleFullscreenState; }
            set
            {
                _toggleFullscreenState = value;
                RaisePropertyChanged(nameof(ToggleFullscreenState));
            }
        }

        public bool TogglePlaylist
        {
            get { return _togglePlaylist; }
            set
            {
                _togglePlaylist = value;
                RaisePropertyChanged(nameof(TogglePlaylist));
            }
        }

        public bool ToggleIsPlaying
        {
            get { return _toggleIsPlaying; }
            set
            {
                _toggleIsPlaying = value;
                RaisePropertyChanged(nameof(ToggleIsPlaying));
            }
        }

        public Visibility MediaLoadedVisibility
        {
            get { return _mediaLoadedVisibility; }
            set
            {
                _mediaLoadedVisibility = value;
                RaisePropertyChanged(nameof(MediaLoadedVisibility));
            }
        }

        public bool ToggleIsMuted
        {
            get { return _toggleIsMuted; }
            set
            {
                _toggleIsMuted = value;
                RaisePropertyChanged(nameof(ToggleIsMuted));
            }
        }

        public double PositionPlayer
        {
            get { return _positionPlayer; }
            set
            {
                _positionPlayer = value;
                RaisePropertyChanged(nameof(PositionPlayer));
            }
        }

        public double DurationPlayer
        {
            get { return _durationPlayer; }
            set
            {
                _durationPlayer = value;
                RaisePropertyChanged(nameof(DurationPlayer));
            }
        }

        public string PositionTime
        {
            get { return _positionTime; }
            set
            {
                _positionTime = value;
                RaisePropertyChanged(nameof(PositionTime));
            }
        }

        public string DurationTime
        {
            get { return _durationTime; }
            set
            {
                _durationTime = value;
                RaisePropertyChanged(nameof(DurationTime));
            }
        }

        /// <summary>
        /// The value is kept even with no player; it is pushed to the player only when one exists.
        /// VolumePlayer uses it as its upper bound.
        /// </summary>
        public double MaxVolume
        {
            get { return _maxVolume; }
            set
            {
                _maxVolume = value;

                if (_player != null)
                {
                    _player.MaxVolume = _maxVolume;
                }

                RaisePropertyChanged(nameof(MaxVolume));
            }
        }

        /// <summary>
        /// Clamps the value into the range 0 to MaxVolume. With MaxVolume 100, 130 becomes 100 and
        /// -5 becomes 0.
        /// </summary>
        public double VolumePlayer
        {
            get { return _volumePlayer; }
            set
            {
                _volumePlayer = value;

                if (_volumePlayer < 0d)
                {
                    _volumePlayer = 0d;
                }
                else if (_volumePlayer > _maxVolume)
                {
                    _volumePlayer = _maxVolume;
                }

                // The player volume and the on-screen message are updated only when a player
                // exists, but the clamped value is saved to the settings and notified in every
                // case.
                if (_player != null)
                {
                    _player.Volume = _volumePlayer;
                    // The number is the integer part of the volume, so 57.8 is shown as 57. The
                    // two empty strings add nothing to the joined text.
                    NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[] { _playerVolumeString, "", ((int)_volumePlayer).ToString(), "" });
                }

                AppSettings.ConfigMng.Instance.Volume = _volumePlayer;
                RaisePropertyChanged(nameof(VolumePlayer));
            }
        }

        /// <summary>
        /// A size below 8 is not clamped to 8 but replaced by 12.667: 6 becomes 12.667, while 8 is
        /// kept.
        /// </summary>
        public double PlayerFont
        {
            get { return _playerFont; }
            set
            {
                _playerFont = value;

                if (_playerFont < 8d)
                {
                    _playerFont = 12.667;
                }

                RaisePropertyChanged(nameof(PlayerFont));
            }
        }

        /// <summary>
        /// The field is stored at once, but the display work is queued to the UI thread. The queued
        /// code reads the field when it runs, so the latest value set by then is what gets shown.
        /// </summary>
        public string NotificationMessage
        {
            get { return _notificationMessage; }
            set
            {
                _notificationMessage = value;
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // An empty message hides the notification by setting its opacity to zero. It
                    // returns before the change notification, so no notification is raised for it.
                    if (libmpv.Extensions.StringExtensions.IsEmpty(_notificationMessage))
                    {
                        NotificationPlayerInfo.Opacity = 0d;
                        return;
                    }

                    // The storyboard depends on whether the user-info panel is open. A clone is
                    // begun each time, so the stored storyboard instance itself is never started.
                    if (IsUserInfoOpen)
                    {
                        _sbAccountNotification.Clone().Begin(NotificationPlayerInfo);
                    }
                    else
                    {
                        _sbShowNotification.Clone().Begin(NotificationPlayerInfo);
                    }

                    RaisePropertyChanged(nameof(NotificationMessage));
                });
            }
        }

        public ObservableCollectionEx<MagEpgItem> EpgListItems
        {
            get { return _epgListItems; }
            set
            {
                _epgListItems = value;
                RaisePropertyChanged(nameof(EpgListItems));
            }
        }

        /// <summary>
        /// The notification is raised only on an actual change, so repeated sets with the same
        /// value cause no UI update.
        /// </summary>
        public bool IsBuffering
        {
            get { return _isBuffering; }
            set
            {
                if (_isBuffering != value)
                {
                    _isBuffering = value;
                    RaisePropertyChanged(nameof(IsBuffering));
                }
            }
        }

        #endregion

        #region [Public Methods]

        /// <summary>
        /// Returns at once. A null list is ignored; otherwise the loading runs as a fire-and-forget
        /// task, so the caller cannot observe its completion or its exceptions.
        /// </summary>
        public void InitializeFavoriteEntry(IList favorite)
        {
            if (favorite == null)
            {
                return;
            }

            _ = Task.Run(async () =>
            {
                // Taken on the thread-pool thread that runs this lambda. Initialize then runs
                // through RunOnProcessPriority with that priority.
                var execPrio = Thread.CurrentThread.Priority;

                async Task Initialize()
                {
                    var items = await LoadFavorite(favorite);
                    // The view belongs to the UI thread, so the items are added there.
                    DispatchIfNecessary(() =>
                    {
                        foreach (var item in items)
                        {
                            // CommitNew closes the add transaction that AddNewItem opens, before
                            // the next item opens another, so each item is inserted one at a time.
                            _favoriteSourceCollectionView.AddNewItem(item);
                            _favoriteSourceCollectionView.CommitNew();
                        }
                    });
                }

                await Initialize().RunOnProcessPriority(execPrio);
            });
        }

        /// <summary>
        /// Same flow as the favourites loader, but the setting EnabledColectChannel decides between
        /// one batch add and item-by-item adds.
        /// </summary>
        public void InitializeLiveGenres(IList genres)
        {
            if (genres == null)
            {
                return;
            }

            _ = Task.Run(() =>
            {
                var execPrio = Thread.CurrentThread.Priority;

                async Task Initialize()
                {
                    // When the setting is on, the whole loaded list is appended to the view's
                    // source collection on the view's dispatcher. Then a single refresh is raised,
                    // instead of one add transaction per item.
                    if (Properties.Settings.Default.EnabledColectChannel)
                    {
                        await Task.Run(() =>
                            _liveSourceCollectionView.Dispatcher.InvokeAsync(() =>
                            {
                                LiveSourceCollectionView.SourceCollection.AddRange(LoadLiveGenre(genres).Result);
                                DispatchIfNecessary(() => LiveSourceCollectionView.RaiseRefresh());
                            }).Task);
                    }
                    else
                    {
                        var items = await LoadLiveGenre(genres);
                        // The view belongs to the UI thread, so the items are added there.
                        DispatchIfNecessary(() =>
                        {
                            foreach (var item in items)
                            {
                                _liveSourceCollectionView.AddNewItem(item);
                                _liveSourceCollectionView.CommitNew();
                            }
                        });
                    }
                }

                // Here the wrapped task is started but not awaited, so the outer Task.Run finishes
                // once Initialize has begun.
                Initialize().RunOnProcessPriority(execPrio);
            });
        }

        /// <summary>
        /// Mirrors InitializeLiveGenres for the VOD view, using LoadVodCategories, the same setting
        /// and the same two ways of adding.
        /// </summary>
        public void InitializeVodCategories(IList categories)
        {
            if (categories == null)
            {
                return;
            }

            _ = Task.Run(() =>
            {
                var execPrio = Thread.CurrentThread.Priority;

                async Task Initialize()
                {
                    if (Properties.Settings.Default.EnabledColectChannel)
                    {
                        await Task.Run(() =>
                            _vodSourceCollectionView.Dispatcher.InvokeAsync(() =>
                            {
                                VodSourceCollectionView.SourceCollection.AddRange(LoadVodCategories(categories).Result);
                                DispatchIfNecessary(() => VodSourceCollectionView.RaiseRefresh());
                            }).Task);
                    }
                    else
                    {
                        var items = await LoadVodCategories(categories);
                        // The view belongs to the UI thread, so the items are added there.
                        DispatchIfNecessary(() =>
                        {
                            foreach (var item in items)
                            {
                                _vodSourceCollectionView.AddNewItem(item);
                                _vodSourceCollectionView.CommitNew();
                            }
                        });
                    }
                }

                Initialize().RunOnProcessPriority(execPrio);
            });
        }

        /// <summary>
        /// Mirrors InitializeLiveGenres for the series view, using LoadSeriesCategories.
        /// </summary>
        public void InitializeSeriesCategories(IList categories)
        {
            if (categories == null)
            {
                return;
            }

            _ = Task.Run(() =>
            {
                var execPrio = Thread.CurrentThread.Priority;

                async Task Initialize()
                {
                    if (Properties.Settings.Default.EnabledColectChannel)
                    {
                        await Task.Run(() =>
                            _seriesSourceCollectionView.Dispatcher.InvokeAsync(() =>
                            {
                                SeriesSourceCollectionView.SourceCollection.AddRange(LoadSeriesCategories(categories).Result);
                                DispatchIfNecessary(() => SeriesSourceCollectionView.RaiseRefresh());
                            }).Task);
                    }
                    else
                    {
                        var items = await LoadSeriesCategories(categories);
                        // The view belongs to the UI thread, so the items are added there.
                        DispatchIfNecessary(() =>
                        {
                            foreach (var item in items)
                            {
                                _seriesSourceCollectionView.AddNewItem(item);
                                _seriesSourceCollectionView.CommitNew();
                            }
                        });
                    }
                }

                Initialize().RunOnProcessPriority(execPrio);
            });
        }
        #endregion

        #region [Base Methods]

        /// <summary>
        /// Toggles the entry: it is added when no stored favourite has its key, and removed
        /// otherwise. Being async void, its exceptions cannot be awaited or caught by the caller.
        /// </summary>
        public async void FavoriteClick(M3UEntry entry)
        {
            if (entry == null)
            {
                return;
            }

            // Entries with neither a stream id nor an address cannot be stored as favourites and
            // are ignored.
            if (entry.Id.IsEmpty() && entry.Url.IsEmpty())
            {
                return;
            }

            // The portal's id wins; a playlist entry, which has none, goes by its address. It is
            // the key in the favourites store, Database's MagChannel records (id, cmd).
            var favoriteKey = (entry.Id.IsEmpty() ? entry.Url : entry.Id).Trim();
            // The favourites file is named from the account name with GetSafeFileName('_'). A
            // stored record matches when its id or cmd equals the key. For example, an entry with
            // an empty Id and a Url of " abc " has the key "abc". A null result from the read
            // counts as no match.
            var stored = (await Database.ReadFavoritesFromFileAsync(AccountName.GetSafeFileName('_')))?.FindAll(channel => channel.id == favoriteKey || channel.cmd == favoriteKey);

            if (stored == null || stored.Count == 0)
            {
                // If the source is not an ISafeCollection, or it is empty, the entry is added
                // straight to the source on the UI thread, then a refresh is raised. Otherwise it
                // goes through the view's add transaction.
                if (FavoriteSourceCollectionView.SourceCollection is not ISafeCollection safeCollection || safeCollection.TryGetLatestCountFaster() == 0)
                {
                    DispatchIfNecessary(() => FavoriteSourceCollectionView.SourceCollection.Add(entry));
                    DispatchIfNecessary(() => FavoriteSourceCollectionView.RaiseRefresh());
                }
                else
                {
                    _favoriteSourceCollectionView.AddNewItem(entry);
                    _favoriteSourceCollectionView.CommitNew();
                }

                // The flag is set before WriteFavorites runs, and the notification text is set
                // last.
                entry.IsFavorite = true;
                WriteFavorites();
                NotificationMessage = _addedFavoriteString;
            }
            else
            {
                // The removal, flag reset, file write and refresh run together as one block queued
                // to the UI thread. The removal notification is set right after the block is
                // queued, not after it has run.
                DispatchIfNecessary(() =>
                {
                    // The stored favourite is found by its key: the entry clicked may be the live
                    // list's copy of it.
                    var favorite = _favoriteCollectionEntry.FirstOrDefaultEnumerable(f => f.Id == favoriteKey || f.Url == favoriteKey);
                    // If no favourite matches in the list, nothing is removed from the view, but
                    // the flag is still cleared and the file still rewritten.
                    if (favorite != null)
                    {
                        _favoriteSourceCollectionView.Remove(favorite);
                    }

                    entry.IsFavorite = false;
                    WriteFavorites();
                    FavoriteSourceCollectionView.RaiseRefresh();
                });
                NotificationMessage = _removedFavoriteString;
            }
        }

        /// <summary>
        /// FindResource searches this element's resource chain and the application resources. It
        /// throws when the key is not found, and the cast to T throws when the resource has another
        /// type.
        /// </summary>
        private T GetStoryboardResource<T>(string resourceKey)
        {
#pragma warning disable CS8602 // Dereference of a possibly null reference.
            return (T)this.FindResource(resourceKey); 
#pragma warning restore CS8602 // Dereference of a possibly null reference.
        }
        #endregion
    }
}
