/*
 * Builds the local player page: the constructor loads every localized notification string,
 * storyboard and icon geometry once, creates the live, VOD, series and favorite collections with
 * their list views, and then configures the page from the account and playlist passed in. The
 * account type decides which user agents apply, which tabs and buttons stay visible, and which
 * initializer fills each tab. With no account or no playlist data, the page hides all account UI
 * and either keeps a single stream entry for direct playback or builds a plain playlist from the
 * live dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using static belreren.AppSettings;
using libmpv.Collections;
using libmpv.Extensions;
using libmpv.Player;
using belreren.Classes;
using belreren.Language;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;
using PixelFormat=System.Windows.Media.PixelFormat;
using Point=System.Windows.Point;
using Size=System.Windows.Size;

namespace belreren.Pages.VideoPlayer
{
    public partial class LocalPlayer : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Localized texts for notifications and menus, each resolved once in the constructor
        /// through LanguageManager so later display needs no lookup.
        /// </summary>
        private readonly string _contextMenuAspectDefault;
        private readonly string _playerVolumeString;
        private readonly string _playerGenreString;
        private readonly string _playerCategoryString;
        private readonly string _playbackFinishedString;
        private readonly string _repeatOneString;
        private readonly string _repeatAllString;
        private readonly string _shuffleString;
        private readonly string _repeatOffString;
        private readonly string _playerPlayingString;
        private readonly string _playerPlaybackResumedString;
        private readonly string _playerPlaybackPausedString;
        private readonly string _playerFullscreenString;
        private readonly string _playerRestoreScreenString;
        private readonly string _progressBarLoadingString;
        private readonly string _playerUnmutedString;
        private readonly string _playerMutedString;
        private readonly string _playerPlaybackStoppedString;
        private readonly string _playerPiPString;
        private readonly string _playerSubtitleFontSizeString;
        private readonly string _playerSubtitlePositionString;
        private readonly string _playerSubtitleDelayString;
        private readonly string _playerResetVideoFiltersString;
        private readonly string _equalizerContrastString;
        private readonly string _equalizerBrightnessString;
        private readonly string _equalizerSaturationString;
        private readonly string _equalizerHueString;
        private readonly string _playerJumpForwardString;
        private readonly string _playerJumpBackwardString;
        private readonly string _playerPlaylistOnString;
        private readonly string _playerPlaylistOffString;
        private readonly string _playerPinErrorMessage;
        private readonly string _playerAspectRatioString;
        private readonly string _addedFavoriteString;
        private readonly string _removedFavoriteString;
        private readonly string _playerCropVideo;
        private readonly string _playerVideoZoom;
        private readonly string _playerDeinterlace;
        private readonly string _playerContextMenuSubtitle;
        /// <summary>
        /// DispatcherTimer ticks run on the UI thread, so their handlers may touch page controls
        /// directly.
        /// </summary>
        private DispatcherTimer _contentUpdate;
        private DispatcherTimer _positionUpdate;
        private DispatcherTimer _streamInfoTimer;
        private DispatcherTimer _clockTimer;
        private DateTime _lastMouseMoveTime;
        private Point _lastMousePosition;
        private DispatcherTimer _mouseMoveTimer;
        private DispatcherTimer _recTimer;
        private CancellationTokenSource _logoCancelToken;
        private CancellationTokenSource _magCancelToken;
        private CancellationTokenSource _playCancelToken;
        private MagEpgItem _epgItemTemp;
        /// <summary>
        /// Category lists and dictionaries behind the four tabs; only _liveDict can start with
        /// content, taken from the constructor's liveData.
        /// </summary>
        private IList<M3UEntry> _liveCategory;
        private IList<M3UEntry> _vodCategory;
        private ISafeDictionary<int, List<M3UEntry>> _seriesCategoryDict;
        private ObservableCollectionEx<M3UEntry> _liveCollectionEntry;
        private ObservableCollectionEx<M3UEntry> _vodCollectionEntry;
        private ObservableCollectionEx<M3UEntry> _seriesCollectionEntry;
        private ObservableCollectionEx<M3UEntry> _favoriteCollectionEntry;
        /// <summary>
        /// Nested lookup: a string key maps to a pair of a string and a dictionary from string to
        /// lists of EPG data rows; it starts empty here.
        /// </summary>
        private ISafeDictionary<string, KeyValuePair<string, ISafeDictionary<string, List<MagEpgDataTableItem>>>> _epgDictionary;
        /// <summary>
        /// May gain one synthesized all-category key in the constructor when Xtream or Stalker data
        /// lacks it.
        /// </summary>
        private ISafeDictionary<string, List<M3UEntry>> _liveDict;
        private ISafeDictionary<string, List<M3UEntry>> _vodDict;
        private ISafeDictionary<string, List<M3UEntry>> _seriesDict;
        private Duration _thicknessDuration;
        private readonly Storyboard _sbAccountNotification;
        private readonly Storyboard _sbShowNotification;
        private readonly Storyboard _sbOpacityDown;
        private readonly Storyboard _sbOpacityDownPlaylist;
        private readonly Storyboard _sbOpacityUp;
        private readonly Storyboard _sbOpacityUpRightArrow;
        private readonly Storyboard _sbOpacityUpPlaylist;
        private readonly Storyboard _sbShowPlaylistAnimator;
        private readonly Storyboard _sbHideEpgControlOpacity;
        private readonly Geometry _playerRepeatOff;
        private readonly Geometry _playerRepeatOne;
        private readonly Geometry _playerRepeatAll;
        private readonly Geometry _playerRepeatShuffle;
        /// <summary>
        /// Set to Normal as the constructor's last step.
        /// </summary>
        private ScreenState _screenState;
        /// <summary>
        /// Twice the logical processor count, for example 16 on an 8-processor machine.
        /// </summary>
        private int _threadCount;
        private double _videoZoom;
        private double _playerWidth;
        private double _playerHeight;
        private bool _isDropped;
        /// <summary>
        /// Declared volatile so each read sees the latest write from any thread instead of a cached
        /// value.
        /// </summary>
        private volatile bool _isReturn;
        /// <summary>
        /// Assigned in every constructor branch: from the account, a set-top-box default for
        /// Stalker, or "VLC".
        /// </summary>
        private readonly string _stbUserAgent;
        /// <summary>
        /// Kept separate from _stbUserAgent; it falls back to "libmpv" with an account, or to
        /// AppSettings.AppUserAgent without one.
        /// </summary>
        private string _playerUserAgent;
        private IMpvPlayer _player;
        private bool _isCaptureInProgress;
        private bool _isUserInfoOpen;
        private bool _isOpeningUrl;
        private ListCollectionView _liveSourceCollectionView;
        private ListCollectionView _vodSourceCollectionView;
        private ListCollectionView _seriesSourceCollectionView;
        private ListCollectionView _favoriteSourceCollectionView;
        private string _filterText;
        private bool _toggleFullscreenState;
        private bool _togglePlaylist;
        private bool _toggleIsPlaying;
        private bool _toggleIsMuted;
        private double _positionPlayer;
        private double _maxVolume;
        private double _volumePlayer;
        private MagEpgItem _epgNotification;
        private ObservableCollectionEx<MagEpgItem> _epgListItems;
        private bool _isBuffering;
        /// <summary>
        /// Images loaded from pack URIs, which resolve to resources built into the application
        /// assembly.
        /// </summary>
        private readonly ImageSource _fileFolderBitmapLogo;
        private readonly ImageSource _notAvailableBitmapLogo;
        /// <summary>
        /// Stays null unless the no-account path finds a single direct-stream entry.
        /// </summary>
        private readonly M3UEntry _entryArgLine;
        /// <summary>
        /// Never null after construction: an empty list replaces a missing HideGroupList.
        /// </summary>
        private readonly List<string> _hideGroups;
        private bool _resizeInProcess;

        /// <summary>
        /// Either account or data may be null; if either is, the constructor takes the no-account
        /// path and ignores the other argument.
        /// </summary>
        public LocalPlayer(Account account, PlaylistData data,
            ISafeDictionary<string, List<M3UEntry>> liveData)
        {
            // The commands come first: the XAML binds them while InitializeComponent builds the
            // tree, and these get-only properties raise no change later.
            FavoriteClickCommand = new RelayCommand<M3UEntry>(FavoriteClick);
            SearchBoxClearCommand = new RelayCommand(SearchBoxClear);
            InitializeComponent();
            // Sized from Environment.ProcessorCount, so the value differs from machine to machine.
            _threadCount = Environment.ProcessorCount * 2;
            IsLogoEnabled = ConfigMng.Instance.IsLogo;
            _fileFolderBitmapLogo = new BitmapImage(new Uri("pack://application:,,,/Resources/Images/fileFolder.png", UriKind.Absolute));
            _notAvailableBitmapLogo = new BitmapImage(new Uri("pack://application:,,,/Resources/Images/noImage.png", UriKind.Absolute));
            // Every string below is read once here; a key missing from the language data still
            // fills its field with whatever GetLanguageValue returns for it.
            _contextMenuAspectDefault = LanguageManager.GetLanguageValue("playerScaleTextDefaultKey");
            _playerVolumeString = LanguageManager.GetLanguageValue("playerVolumeNotification");
            _playerGenreString = LanguageManager.GetLanguageValue("playerTextGenreNotification");
            _playerCategoryString = LanguageManager.GetLanguageValue("playerTextCategoryNotification");
            _playbackFinishedString = LanguageManager.GetLanguageValue("playerPlaybackFinishedNotification");
            _repeatOneString = LanguageManager.GetLanguageValue("playerRepeatOneNotification");
            _repeatAllString = LanguageManager.GetLanguageValue("playerRepeatAllNotification");
            _shuffleString = LanguageManager.GetLanguageValue("playerShuffleNotification");
            _repeatOffString = LanguageManager.GetLanguageValue("playerRepeatOffNotification");
            _playerPlayingString = LanguageManager.GetLanguageValue("playerPlayingNotification");
            _playerPlaybackResumedString = LanguageManager.GetLanguageValue("playerPlaybackResumedNotification");
            _playerPlaybackPausedString = LanguageManager.GetLanguageValue("playerPlaybackPausedNotification");
            _playerFullscreenString = LanguageManager.GetLanguageValue("playerFullscreenNotification");
            _playerRestoreScreenString = LanguageManager.GetLanguageValue("playerRestoreScreenNotification");
            _progressBarLoadingString = LanguageManager.GetLanguageValue("progressBarLoadingNotification");
            _playerUnmutedString = LanguageManager.GetLanguageValue("playerUnmutedNotification");
            _playerMutedString = LanguageManager.GetLanguageValue("playerMutedNotification");
            _playerPlaybackStoppedString = LanguageManager.GetLanguageValue("playerPlaybackStoppedNotification");
            _playerPiPString = LanguageManager.GetLanguageValue("playerPiPNotification");
            _playerSubtitleFontSizeString = LanguageManager.GetLanguageValue("playerSubtitleFontSizeNotification");
            _playerSubtitlePositionString = LanguageManager.GetLanguageValue("playerSubtitlePositionNotification");
            _playerSubtitleDelayString = LanguageManager.GetLanguageValue("playerSubtitleDelayNotification");
            _playerResetVideoFiltersString =
                LanguageManager.GetLanguageValue("playerResetVideoFiltersNotification");
            _equalizerContrastString = LanguageManager.GetLanguageValue("equalizerContrastKey");
            _equalizerBrightnessString = LanguageManager.GetLanguageValue("equalizerBrightnessKey");
            _equalizerSaturationString = LanguageManager.GetLanguageValue("equalizerSaturationKey");
            _equalizerHueString = LanguageManager.GetLanguageValue("equalizerHueKey");
            _playerJumpForwardString = LanguageManager.GetLanguageValue("playerJumpForwardNotification");
            _playerJumpBackwardString = LanguageManager.GetLanguageValue("playerJumpBackwardNotification");
            _playerPlaylistOnString = LanguageManager.GetLanguageValue("playerPlaylistOnNotification");
            _playerPlaylistOffString = LanguageManager.GetLanguageValue("playerPlaylistOffNotification");
            _playerPinErrorMessage = LanguageManager.GetLanguageValue("pageSettingsTvPortalsPinErrorMessage");
            _playerAspectRatioString = LanguageManager.GetLanguageValue("playerAspectRatioNotification");
            _addedFavoriteString = LanguageManager.GetLanguageValue("playerAddedFavorite");
            _removedFavoriteString = LanguageManager.GetLanguageValue("playerRemovedFavorite");
            _playerCropVideo = LanguageManager.GetLanguageValue("playerCropVideo");
            _playerVideoZoom = LanguageManager.GetLanguageValue("playerVideoZoom");
            _playerDeinterlace = LanguageManager.GetLanguageValue("playerDeinterlace");
            _playerContextMenuSubtitle = LanguageManager.GetLanguageValue("playerContextMenuSubtitleKey");
            // Hidden by default; only the Stalker branch further down makes it visible again.
            TimeTableButton.Visibility = Visibility.Hidden;
            // The same generic helper loads storyboards and the Geometry icons for repeat and
            // shuffle state, by resource key.
            _sbAccountNotification = GetStoryboardResource<Storyboard>("sbAccountNotification");
            _sbShowNotification = GetStoryboardResource<Storyboard>("storyboardShowNotification");
            _sbOpacityDown = GetStoryboardResource<Storyboard>("storyboardOpacityDown");
            _sbOpacityUp = GetStoryboardResource<Storyboard>("storyboardOpacityUp");
            _sbOpacityUpRightArrow = GetStoryboardResource<Storyboard>("storyboardOpacityUpRightArrow");
            _sbOpacityDownPlaylist = GetStoryboardResource<Storyboard>("storyboardOpacityDownPlaylist");
            _sbOpacityUpPlaylist = GetStoryboardResource<Storyboard>("storyboardOpacityUpPlaylist");
            _sbShowPlaylistAnimator = GetStoryboardResource<Storyboard>("sbShowPlaylistAnimator");
            _sbHideEpgControlOpacity = GetStoryboardResource<Storyboard>("sbHideEpgControlOpacity");
            _playerRepeatOff = GetStoryboardResource<Geometry>("PlayerRepeatOff");
            _playerRepeatOne = GetStoryboardResource<Geometry>("PlayerRepeatOne");
            _playerRepeatAll = GetStoryboardResource<Geometry>("PlayerRepeatAll");
            _playerRepeatShuffle = GetStoryboardResource<Geometry>("PlayerRepeatShuffle");
            // Each ObservableCollectionEx is wrapped in its own ListCollectionView, so the view
            // reflects later changes to that collection.
            _liveCollectionEntry = new ObservableCollectionEx<M3UEntry>();
            LiveSourceCollectionView = new ListCollectionView(_liveCollectionEntry);
            _vodCollectionEntry = new ObservableCollectionEx<M3UEntry>();
            VodSourceCollectionView = new ListCollectionView(_vodCollectionEntry);
            _seriesCollectionEntry = new ObservableCollectionEx<M3UEntry>();
            SeriesSourceCollectionView = new ListCollectionView(_seriesCollectionEntry);
            _favoriteCollectionEntry = new ObservableCollectionEx<M3UEntry>();
            FavoriteSourceCollectionView = new ListCollectionView(_favoriteCollectionEntry);
            // The null-conditional keeps a null data from throwing here even though data is only
            // checked further down.
            _hideGroups = data?.HideGroupList != null ? data.HideGroupList : new List<string>();
            EpgListItems = new ObservableCollectionEx<MagEpgItem>();
            // These dictionaries start empty; only _liveDict may begin with content, taken from
            // liveData.
            _epgDictionary = new SafeDictionary<string, KeyValuePair<string, ISafeDictionary<string, List<MagEpgDataTableItem>>>>();
            _liveDict = liveData ?? new SafeDictionary<string, List<M3UEntry>>();
            _vodDict = new SafeDictionary<string, List<M3UEntry>>();
            _seriesDict = new SafeDictionary<string, List<M3UEntry>>();
            _seriesCategoryDict = new SafeDictionary<int, List<M3UEntry>>();
            // Explicit null so the no-account branch is the only place that can give this readonly
            // field an entry.
            _entryArgLine = null;

            // Both arguments are required for the account path; one without the other goes to the
            // else branch.
            if (account != null && data != null)
            {
                AccountType = data.EntryType;
                HttpProxy = account.HttpProxy.TrimFast();
                var userAgent = account.UserAgent.TrimFast();
                // A custom agent has %20 and %2520 replaced with spaces, for example "My%20Agent"
                // becomes "My Agent" and "a%2520b" becomes "a b".
                if (!userAgent.IsEmpty())
                    _stbUserAgent = userAgent.FastReplace("%20", " ").FastReplace("%2520", " ");
                else
                    _stbUserAgent = AccountType == PortalType.Stalker
                        ? "Mozilla/5.0 (QtEmbedded; U; Linux; C) AppleWebKit/533.3 (KHTML, like Gecko) MAG200 stbapp ver: 2 rev: 250 Safari/533.3"
                        : "VLC";

                // The agent used by the player itself follows the same decoding, but its empty
                // default is "libmpv".
                var playerUserAgent = account.PlayerUserAgent.TrimFast();
                _playerUserAgent = !playerUserAgent.IsEmpty()
                    ? playerUserAgent.FastReplace("%20", " ").FastReplace("%2520", " ")
                    : "libmpv";

                AccountInfo = data.AccountInfo;
                // exp_date is converted only when it consists of digits and parses to a positive
                // number; "0" or non-numeric text stays unchanged.
                if (AccountInfo != null && AccountInfo.exp_date.IsDigit())
                {
                    var date = AccountInfo.exp_date.ParseLong();

                    if (date > 0)
                        AccountInfo.exp_date = date.ParseUnixTimestampToString();
                }

                AccNameBlock.Text = account.Name;
                AccountName = account.Name;

                // Xtream and Stalker share the category setup; any other account type takes the
                // default branch.
                switch (AccountType)
                {
                    case PortalType.Xtream:
                    case PortalType.Stalker:
                        // The live section is set up only when data.Entry holds entries; otherwise
                        // only the back button for live categories is hidden.
                        if (data.Entry != null && data.Entry.Count > 0)
                        {
                            // The combined category is built only once: a dictionary that already
                            // has the allCategoryString key keeps its existing numbering.
                            if (_liveDict.Count > 0 && !_liveDict.ContainsKey(allCategoryString))
                            {
                                // The capacity of 1024 is only an initial size; the list grows
                                // past it as needed.
                                var allEntries = new List<M3UEntry>(1024);

                                // Indexes are renumbered from 1 across all categories in enumeration
                                // order. For example, categories of 3 and 2 entries get 1..5.
                                // The entries are shared objects, so the new Index also shows in
                                // their original category lists.
                                var allId = 1;
                                _liveDict.ForEach(category =>
                                {
                                    foreach (var entry in category.Value)
                                    {
                                        entry.Index = allId;
                                        allEntries.Add(entry);
                                        allId += 1;
                                    }
                                });
                                // The combined list is added after enumeration ends, so it is not
                                // enumerated into itself and each entry appears once.
                                _liveDict.Add(allCategoryString, new List<M3UEntry>(allEntries));
                            }

                            // Called with data.Entry rather than _liveDict.
                            InitializeLiveGenres(data.Entry);
                        }
                        else
                        {
                            BackLiveCategory.Visibility = Visibility.Hidden;
                        }

                        // Without VOD categories both the VOD tab and its back button are hidden.
                        if (data.VodCategories != null && data.VodCategories.Count > 0)
                        {
                            InitializeVodCategories(data.VodCategories);
                        }
                        else
                        {
                            VodTabItem.Visibility = Visibility.Hidden;
                            BackVodCategory.Visibility = Visibility.Hidden;
                        }

                        // Series follow the same rule: no categories hides the tab and its back
                        // button.
                        if (data.SeriesCategories != null && data.SeriesCategories.Count > 0)
                        {
                            InitializeSeriesCategories(data.SeriesCategories);
                        }
                        else
                        {
                            SeriesTabItem.Visibility = Visibility.Hidden;
                            BackSeriesCategory.Visibility = Visibility.Hidden;
                        }

                        // The favorite tab shows only when the playlist data carries at least one
                        // favorite.
                        if (data.FavoriteEntry != null && data.FavoriteEntry.Count > 0)
                            InitializeFavoriteEntry(data.FavoriteEntry);
                        else FavoriteTabItem.Visibility = Visibility.Hidden;

                        // Only Stalker shows the reload and timetable buttons; for Xtream the
                        // timetable button stays hidden from earlier.
                        if (AccountType != PortalType.Stalker)
                        {
                            ReloadAccountButton.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            ReloadAccountButton.Visibility = Visibility.Visible;
                            TimeTableButton.Visibility = Visibility.Visible;
                        }

                        break;
                    default:
                        {
                            // Re-applies the "VLC" default for these account types when the
                            // account gave no agent.
                            if (userAgent.IsEmpty())
                                _stbUserAgent = "VLC";
                            VodTabItem.Visibility = Visibility.Hidden;
                            SeriesTabItem.Visibility = Visibility.Hidden;
                            if (data.FavoriteEntry != null && data.FavoriteEntry.Count > 0)
                                InitializeFavoriteEntry(data.FavoriteEntry);
                            else FavoriteTabItem.Visibility = Visibility.Hidden;

                            // The M3UFile.GroupsName entry is preferred and combined, with the
                            // back button shown; without it the first value is used uncombined and
                            // the back button is hidden.
                            if (_liveDict != null && _liveDict.Count > 0)
                            {
                                var combineEntry = true;
                                if (!_liveDict.TryGetValue(M3UFile.GroupsName, out var liveTempEntry))
                                {
                                    liveTempEntry = _liveDict.FirstValue();
                                    BackLiveCategory.Visibility = Visibility.Hidden;
                                    combineEntry = false;
                                }
                                else BackLiveCategory.Visibility = Visibility.Visible;

                                // The last argument is true here but false in the no-account call
                                // further down.
                                InitializePlaylist(liveTempEntry, combineEntry, true, true);
                            }
                            else
                            {
                                BackLiveCategory.Visibility = Visibility.Hidden;
                            }

                            // These controls are hidden for this account type whatever the live
                            // data holds.
                            BackVodCategory.Visibility = Visibility.Hidden;
                            BackSeriesCategory.Visibility = Visibility.Hidden;
                            EpgButton.Visibility = Visibility.Hidden;
                            ReloadAccountButton.Visibility = Visibility.Hidden;
                        }
                        break;
                }
            }
            else
            {
                // No account: app-wide player agent, "VLC" stream agent, no portal type or name,
                // and only live content can show.
                _playerUserAgent = AppSettings.AppUserAgent;
                _stbUserAgent = "VLC";
                AccountType = PortalType.None;
                AccountName = StringExtensions.Empty;
                AccBlock.Visibility = Visibility.Hidden;
                AccNameBlock.Visibility = Visibility.Hidden;
                ReloadAccountButton.Visibility = Visibility.Hidden;
                BackLiveCategory.Visibility = Visibility.Hidden;
                VodTabItem.Visibility = Visibility.Hidden;
                SeriesTabItem.Visibility = Visibility.Hidden;
                FavoriteTabItem.Visibility = Visibility.Hidden;
                BackSeriesCategory.Visibility = Visibility.Hidden;
                EpgButton.Visibility = Visibility.Hidden;
                BackVodCategory.Visibility = Visibility.Hidden;

                if (_liveDict != null && _liveDict.Count > 0)
                {
                    // A dictionary holding only the entryString key is a single stream: its first
                    // entry is kept with the not-available logo and no playlist is built; an empty
                    // list leaves _entryArgLine null.
                    if (_liveDict.Count == 1 && _liveDict.TryGetValue(entryString, out var singleEntry))
                    {
                        if (singleEntry.Count > 0)
                        {
                            _entryArgLine = singleEntry[0];
                            _entryArgLine.Logo = _notAvailableBitmapLogo;
                        }
                    }
                    else
                    {
                        // Every other shape of dictionary gets the same group-or-first-value
                        // choice as the default account branch.
                        var combineEntry = true;
                        if (!_liveDict.TryGetValue(M3UFile.GroupsName, out var liveTempEntry))
                        {
                            liveTempEntry = _liveDict.FirstValue();
                            BackLiveCategory.Visibility = Visibility.Hidden;
                            combineEntry = false;
                        }
                        else BackLiveCategory.Visibility = Visibility.Visible;

                        InitializePlaylist(liveTempEntry, combineEntry, true, false);
                    }
                }
            }

            // Runs for every path, so the page always starts in the normal screen state.
            _screenState = ScreenState.Normal;
        }
   }
}
