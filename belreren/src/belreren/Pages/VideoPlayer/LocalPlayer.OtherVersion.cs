using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using belreren.Helpers;
using belreren.M3U;
using belreren.M3U.Models;
using libmpv.Extensions;
using libmpv.Player;
using PlayerBuffers = belreren.M3U.PlayerBuffers;

namespace belreren.Pages.VideoPlayer
{
    /// <summary>
    /// LocalPlayer members whose bodies belong to another product: they need names no file of this
    /// version has (RepeatType, NextLive, IsPlayerControlsVisible, M3uParse, PgNum, PlayerBuffers,
    /// App.TestForLiveCache, UrlResolver, PlaylistParser, ViewModeOptions...). This file is kept out
    /// of the build; LocalPlayer uses this version's twin of each.
    /// </summary>
    public partial class LocalPlayer
    {

        #region Events Status Changed

        /// <summary>
        /// Runs when playback stops or fails. It shows the controls and, if repeat is on, replays
        /// the current item or moves on according to RepeatMode.
        /// </summary>
        async private void Vlc_StateChanged(object sender, MpvErrorEventArgs e)
        {

            // Events raised while a URL is being opened are ignored, so the start of a new stream
            // does not trigger a repeat.
            if (IsOpeningUrl)
                return;

            // Stopping the position timer keeps it from pushing progress from the stopped stream.
            _positionUpdate?.Stop();

            await DispatcherHelper.RunAsyncOnUI(() => IsPlayerControlsVisible = true);

            #region Repeat

            if (IsRepeatEnabled)
            {
                switch (RepeatMode)
                {
                    // Repeat moves on to the next item, like RepeatList, but only when
                    // CurrentEntry is set.
                    case RepeatType.Repeat:
                    {
                        if (CurrentEntry != null)
                        {
                            // The short 250 ms pause lets the player settle before the next open.
                            await Task.Delay(250);
                            await DispatcherHelper.RunAsyncOnUI(() =>
                            {
                                if (LiveTabItem.IsSelected)
                                {
                                    NextLive();
                                }
                                else if (VodTabItem.IsSelected)
                                {
                                    NextVod();
                                }
                                else
                                {
                                    NextSeries();
                                }
                            });
                        }
                    }
                        break;

                    case RepeatType.RepeatOnce:
                    {
                        await Task.Delay(250);
                        // RepeatOnce plays the current entry again instead of moving on.
                        await DispatcherHelper.RunAsyncOnUI(PlayAsync);
                    }
                        break;

                    case RepeatType.RepeatList:
                    {
                        await Task.Delay(250);

                        await DispatcherHelper.RunAsyncOnUI(() =>
                        {
                            // The next item comes from whichever tab is selected now, not the tab
                            // the item was played from. Series is the fallback for any other tab.
                            if (LiveTabItem.IsSelected)
                            {
                                NextLive();
                            }
                            else if (VodTabItem.IsSelected)
                            {
                                NextVod();
                            }
                            else
                            {
                                NextSeries();
                            }
                        });
                    }
                        break;
                }
            }

            #endregion
        }

        #endregion

        private void DropFiles(string[] files)
        {

            if (files != null && files.Length > 0) {
                
                Size logo =  AppSettings.ConfigMng.Instance.LogoSize;
                Visibility  visibility =  IsLogoEnabled? Visibility.Visible : Visibility.Collapsed;

                _ = files.ForEachEnumerable( (path, index) =>
                    {
                        var entry = M3uParse.CreateM3UEntry(path, logo , visibility);
                        entry.PgNum = _liveCollectionEntry.Count + 1;
                        _liveCollectionEntry.Add(entry);
                        if (entry != null && index == 0) PlayAsync(entry);
                    }
                    , _liveCollectionEntry.Count + 1
                );

    

           
            }      
        }

        private async void BackCategory_Click(object sender, RoutedEventArgs e)
        {
           
            try {


                PlayerBuffers.ResetTrackInfo();

  

                if (PlayerPage.CurrentViewMode == ViewModeOptions.Epg)
                {
                    PlayAsync(_selectedEntry);
                    return;
                }

               
                _isBackMove = true;

                if (PlayerPage.CurrentViewMode == ViewModeOptions.SearchView)
                {
                    SearchResultRegress();
                }

                PlayerPage.CurrentViewMode = ViewModeOptions.Back;


              
                BackCategory.Visibility = Visibility.Collapsed;
                BackHistory.Visibility = Visibility.Collapsed;
     
                HideTvGuide();
                


                switch (_tabSelected)
                {
                    case SelectedTabMenu.Live:
                        

                       if (PlayerBuffers.LiveMode == DataViewMode.GridView)
                        {
                            PlayerBuffers.LastGridLive(0, out string lastGenreId, out string lastGenreName);

                            if (PlayerBuffers.CurrentlyLoadedLive != lastGenreId)
                            {
                                // Check if LastEntry Exist For Live.
                                if (!LastEntry[UrlTypeEnum.Live].ContainsKey(PlayerBuffers.LastLiveSelectionIndex))
                                {

                                    M3UEntry entry = _liveCollectionEntry[PlayerBuffers.LastLiveSelectionIndex];
                                    LastEntry[UrlTypeEnum.Live].Add(PlayerBuffers.LastLiveSelectionIndex, entry);
                                }

                               
                                // Load Last Category Live
                                ClearLive();
                                _isLeaf = false;

                                if (App.TestForLiveCache(lastGenreId.ToString(), out var liveCacheData))
                                {

                                    var localCacheData = new ObservableCollection<M3UEntry>(liveCacheData);

                                    if (IsLogoEnabled && UrlResolver.ReplaceWithLocalM3UEntryLogo(localCacheData, false) > 0)
                                    {
                                        await UpdateLogo(UrlTypeEnum.Live, CancellationToken.None).ConfigureAwait(false);
                                    }


                                    App.LoadNotLeafLiveCollection(localCacheData);

                                }
                                else
                                {

                                    var result = await PlaylistParser.ParseLiveStreamAsync(lastGenreId, CancellationToken.None, AppSettings.ConfigMng.Instance.BookMarakData)
                                        .ConfigureAwait(false);
                                    _live = result;
                                    if (IsLogoEnabled && result.EntriesList != null)
                                    {
                                        if (UrlResolver.ReplaceWithLocalM3UEntryLogo(result.EntriesList, false) > 0)
                                        {
                                            await UpdateLogo(UrlTypeEnum.Live, CancellationToken.None).ConfigureAwait(false);
                                        }
                                    }

                                    App.LoadNotLeafLiveCollection(result.EntriesList);
                                }

                            }
                        }
                        else if(PlayerBuffers.LiveMode == DataViewMode.ListView) 
                        {

                            PlayerBuffers.LastListLive(0, out string lastGenreId, out string lastGenreName);
                            // Check if LastEntry Exist For Live.
                            if (!LastEntry[UrlTypeEnum.Live].ContainsKey(PlayerBuffers.LastLiveSelectionIndex))
                            {

                                M3UEntry entry = _liveCollectionEntry[PlayerBuffers.LastLiveSelectionIndex];
                                LastEntry[UrlTypeEnum.Live].Add(PlayerBuffers.LastLiveSelectionIndex, entry);
                            }
                            // Load Last Category Live
                            ClearLive();
                            _isLeaf = false;

                            if (App.TestForLiveCache(lastGenreId.ToString(), out var liveCacheData))
                            {

                                var localCacheData = new ObservableCollection<M3UEntry>(liveCacheData);

                                if (IsLogoEnabled && UrlResolver.ReplaceWithLocalM3UEntryLogo(localCacheData, false) > 0)
                                {
                                    await UpdateLogo(UrlTypeEnum.Live, CancellationToken.None).ConfigureAwait(false);
                                }


                                App.LoadNotLeafLiveCollection(localCacheData);

                            }
                            else
                            {

                                var result = await PlaylistParser.ParseLiveStreamAsync(lastGenreId, CancellationToken.None, AppSettings.ConfigMng.Instance.BookMarakData)
                                    .ConfigureAwait(false);
                                _live = result;
                                if (IsLogoEnabled && result.EntriesList != null)
                                {
                                    if (UrlResolver.ReplaceWithLocalM3UEntryLogo(result.EntriesList, false) > 0)
                                    {
                                        await UpdateLogo(UrlTypeEnum.Live, CancellationToken.None).ConfigureAwait(false);
                                    }
                                }

                                App.LoadNotLeafLiveCollection(result.EntriesList);
                            }

                        }


                        break;
                    case SelectedTabMenu.Vod:
                        if (PlayerBuffers.VodMode == DataViewMode.ListView)
                        {
                            PlayerBuffers.LastListVod(0, out string lastGenreId, out string lastGenreName,out int mode);
                            // Check if LastEntry Exist For Vod.
                            if (!LastEntry[UrlTypeEnum.Vod].ContainsKey(PlayerBuffers.LastVodSelectionIndex))
                            {

                                M3UEntry entry = _vodCollectionEntry[PlayerBuffers.LastVodSelectionIndex];
                                LastEntry[UrlTypeEnum.Vod].Add(PlayerBuffers.LastVodSelectionIndex, entry);
                            }

                            ClearVod();
                            _isLeaf = false;



                            switch (mode)
                            {
                                case 0: {

                                        var itemsPage = await App.LoadVodMovieByCategoryItemsAsync(lastGenreId, lastGenreName);

                                        VideoSettings vs =  mode == 0 ? PlayerBuffers.GetVideoSettings(lastGenreId) : null;
                                        if (IsLogoEnabled && itemsPage.Item1.EntriesList != null)
                                        {

                                            if (UrlResolver.ReplaceWithLocalM3UEntryLogo(itemsPage.Item1.EntriesList, false) > 0)
                                            {
                                                await UpdateLogo(UrlTypeEnum.Vod, CancellationToken.None).ConfigureAwait(false);
                                            }
                                        }
                                       App.LoadNotLeafVodCollection(itemsPage.Item1.EntriesList, itemsPage.Item2,vs);

                                    }
                                    break;
                                case 1:
                                case 2: {


                                        var itemsPage = await App.LoadSeriesVideoByCategoryItemsAsync(lastGenreId, lastGenreName,  false);

                                        VideoSettings vs = mode == 1 ? PlayerBuffers.GetVideoSettings(lastGenreId) : null;
                                        if (IsLogoEnabled && itemsPage.Item1.EntriesList != null)
                                        {

                                            if (UrlResolver.ReplaceWithLocalM3UEntryLogo(itemsPage.Item1.EntriesList, false) > 0)
                                            {
                                                await UpdateLogo(UrlTypeEnum.Vod, CancellationToken.None).ConfigureAwait(false);
                                            }
                                        }
                                        App.LoadNotLeafVodCollection(itemsPage.Item1.EntriesList, itemsPage.Item2, vs,loadSeries: true);

                                    }
                                    break;
                            }

                        }



                        break;
                    case SelectedTabMenu.Series:
                    {

                        PlayerBuffers.LastListSeries(0, out string lastSerieId, out string lastSerieName,out string lastAction,  out string lastGenreId, out string lastGenreName);

                        if (!LastEntry[UrlTypeEnum.Series].ContainsKey(PlayerBuffers.LastSeriesSelectionIndex))
                        {

                            M3UEntry entry = _seriesCollectionEntry[PlayerBuffers.LastSeriesSelectionIndex];
                            LastEntry[UrlTypeEnum.Series].Add(PlayerBuffers.LastSeriesSelectionIndex, entry);
                        }

                        ClearSeries();
                        _isLeaf = false;


                        if (!IsLeaf) IsHierarchy = true;



                        switch (lastAction)
                        {
                            // Back To Video By Category
                            case "0":
                            {

                                    var itemsPage = await App.LoadSeriesVideoByCategoryItemsAsync(lastGenreId, lastGenreName,  false);
                                    
                                    if (IsLogoEnabled && itemsPage.Item1.EntriesList != null)
                                    {

                                        if (UrlResolver.ReplaceWithLocalM3UEntryLogo(itemsPage.Item1.EntriesList, false) > 0)
                                        {
                                            await UpdateLogo(UrlTypeEnum.Series, CancellationToken.None).ConfigureAwait(false);
                                        }
                                    }
                                    App.LoadNotLeafVodCollection(itemsPage.Item1.EntriesList, itemsPage.Item2,null,PlayerPage.CurrentViewMode == ViewModeOptions.Category,true);


                                }break;

                            // Back to Season List
                            case "1": 
                            {

                                    var itemsPage = await App.LoadSeasonsEpisodeOrVideoBySerieItems(lastSerieId.TryParseEx(),  lastSerieName, false);

                                    if (IsLogoEnabled && itemsPage.Item1.EntriesList != null)
                                    {


                                        if (UrlResolver.ReplaceWithLocalM3UEntryLogo(itemsPage.Item1.EntriesList, false) > 0)
                                        {
                                            await UpdateLogo(UrlTypeEnum.Series, CancellationToken.None).ConfigureAwait(false);
                                        }
                                    }
                                    App.LoadSeriesEpisodeOrSeasonCollection(itemsPage.Item1.EntriesList, itemsPage.Item2, PlayerPage.CurrentViewMode == ViewModeOptions.Category);


                                }break;

                            // Back to Episodes
                            case "2":
                            {

                                    var itemsPage = await App.LoadEpisodesBySerieItems(lastSerieId.TryParseEx(), lastGenreId, lastSerieName,  false);
                                    
                                    if (IsLogoEnabled && itemsPage.Item1.EntriesList != null)
                                    {

                                        if (UrlResolver.ReplaceWithLocalM3UEntryLogo(itemsPage.Item1.EntriesList, false) > 0)
                                        {
                                            await UpdateLogo(UrlTypeEnum.Series, CancellationToken.None).ConfigureAwait(false);
                                        }
                                    }
                                    App.LoadSeriesEpisodeOrSeasonCollection(itemsPage.Item1.EntriesList, itemsPage.Item2, PlayerPage.CurrentViewMode == ViewModeOptions.Category);

                                }break;

                            // Back to Episode info
                            case "3": {

                                    var result = await App.LoadSeriesEpisodeInfoItems(lastSerieId.TryParseEx(), lastGenreId, lastGenreName);
                                    _selectedEntry = result.Item1;
                                    if (IsLogoEnabled && _selectedEntry != null)
                                    {

                                        if (UrlResolver.ReplaceWithLocalM3UEntryLogo(_selectedEntry, false))
                                        {
                                            await UpdateLogo(UrlTypeEnum.Series, CancellationToken.None).ConfigureAwait(false);
                                        }
                                    }

                                    App.LoadSeriesEpisodeInfoCollection(_selectedEntry, result.Item2, PlayerPage.CurrentViewMode == ViewModeOptions.Category);

                                } break;

                        }


                        break;
                    }
                    case SelectedTabMenu.Favorite:
                        ClearFavorite();

                        PlayerBuffers.LastListFavorites(0, out string id, out string name);

                        if (!LastEntry[UrlTypeEnum.Series].ContainsKey(PlayerBuffers.LastFavoriteSelectionIndex))
                        {

                            M3UEntry entry = _favoriteCollectionEntry[PlayerBuffers.LastFavoriteSelectionIndex];
                            LastEntry[UrlTypeEnum.Favorite].Add(PlayerBuffers.LastFavoriteSelectionIndex, entry);
                        }

                        _isLeaf = false;

                        switch (id)
                        {
                            case TorvizoStrings.FavoriteChannelsId:
                                App.LoadFavoriteChannelsCollection();
                                break;
                            case TorvizoStrings.FavoriteVodId:
                                App.LoadFavoriteVodCollection();
                                break;
                        }
                       
                        break;
                    case SelectedTabMenu.Buffer:
                        RemovePage();
                        App.LoadBufferCollection();
                        break;
                }

            }
            catch (Exception exception)
            {
                belreren.Trace.Debug("BackCategory_Click Error while executing async void BackCategory_Click", exception);
                
            }

        }

        private async void PlayerOnMediaFinished(object sender, EventArgs e)
        {
            _ = await Task.Run(() =>
            {
                // Note MediaFinished happens before MediaUnloaded. Is also not in GUI Thread
                return belreren.Helpers.DispatcherHelper.CheckBeginInvokeOnUI(() => {

                    PositionPlayer = 0;
                    IsBuffering = false;
                    _player.HideText();

                    TorvizoOnMediaFinished(PositionPlayer);

                });
            })
            .ConfigureAwait(false);
        }

        private async void PlayerOnMediaLoaded(object sender, EventArgs e)
        {
            
            _ = await Task.Run(() =>
            {
                
                  return (belreren.Helpers.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {

                        _player.DebugLog_MpvLogMessage += (msg) =>
                        {
#if DEBUG
                            belreren.Trace.Debug("##Level: " + msg 
                                + " - Component: " + msg.prefix
                                + " - Message: " + msg.text);
#endif
                        };
                     

                        if (MediaInfo == null)
                            PlayerOnMediaLoaded(sender, null); /* To be sure it's run */

                        if (AudioCodecIcon.Visibility != Visibility.Visible) ApplyInfoAnimation(true);

                        StartPlayerMonitor();


                        try {
                            _player.ReviewCropAndZoom(PlayerPage.ActualWidth, PlayerPage.ActualHeight);
                        } catch {}
                        IsBuffering = false;
                        IsPauseForCache = false;

                        // Restore Colors
                        ContrastSlider.Value = AppSettings.ConfigMng.Instance.Contrast;
                        BrightnessSlider.Value = AppSettings.ConfigMng.Instance.Brightness;
                        SaturationSlider.Value = AppSettings.ConfigMng.Instance.Saturation;
                        HueSlider.Value = AppSettings.ConfigMng.Instance.Hue;

                        TorvizoOnMediaLoaded();
                    })) ;
            }).ConfigureAwait(false);
            
        }

        // A twin of the OnMediaLoaded in LocalPlayer.InfoAndFavorites.cs
        private void OnMediaLoaded()
        {
            _player.HideLogo();
            ItemSubDownload.IsEnabled = true;
            MenuRecording.IsEnabled = true;
            AspectMenu.IsEnabled = true;
            CropMenu.IsEnabled = true;
            MediaLoadedVisibility = Visibility.Visible;
            if (_epgItemTemp != null)
            {
                EpgNotification = _epgItemTemp;
            }

            if (CurrentEntry != null)
            {
                // A clipboard entry has no title of its own, so it takes the media title once
                // loaded.
                if (CurrentEntry.UrlType == UrlTypeEnum.Clipboard)
                {
                    CurrentEntry.Title = _player.MediaTitle;
                    FullChannelName.Text = _player.MediaTitle;
                    // Index is 1-based, while ReplaceAt takes a 0-based position.
                    _liveCollectionEntry.ReplaceAt(CurrentEntry.Index - 1, CurrentEntry.Clone());
                }
                if (!CurrentEntry.SubtitlePath.IsEmpty())
                {
                    _player.AddSubtitle(CurrentEntry.SubtitlePath);
                }
            }

            NotificationMessage = _playerPlayingString + @": " + _player.MediaTitle;
            Log.Write(@"MLoaded: " + _player.MediaTitle + @" | URL: " + _player.CurrentUrl + @" | ");
        }

        // Needs what this version lacks: PortalType.Live/Series, UrlTypeEnum.All, IsRandomEnabled, LoadXTreamWithFullData
        public void InitializePlaylist(System.Collections.Generic.List<M3UEntry> data, bool isGroup, bool isFavorite = false, bool isInitialize = false)
        {
            // A null or empty list does nothing, so no background work is started and LastEntry is
            // left as it is.
            if (data == null || data.Count == 0)
            {
                return;
            }

            // The work runs in the background and is not awaited, so the caller returns before the
            // lists are filled and any error there is not seen by the caller.
            _ = Task.Run(async () =>
            {
                async Task Initialize()
                {
                    await Task.Run(() =>
                    {
                        if (IsInstallEvent == false)
                        {
                            IsInstallEvent = true;
                        }

                        if (isInitialize)
                        {
                            // Full account details are loaded only once, for an Xtream account
                            // with known info, while the account grid is still empty.
                            if (AccountInfoGrid.Children.Count == 0 && AccountType == PortalType.Xtream && AccountInfo != null)
                            {
                                LoadXTreamWithFullData(AccountInfo, AccountName, AccountInfo.password, AccountInfo.password);
                            }

                            if (LastEntry == null)
                            {
                                LastEntry = new SafeDictionary<UrlTypeEnum, ISafeDictionary<int, M3UEntry>>();
                            }

                            // The first key reflects the grid state: All when no account details
                            // are shown, otherwise Live. Favourite loads never add it.
                            if (LastEntry.Count == 0 && isFavorite == false)
                            {
                                LastEntry.Add(AccountInfoGrid.Children.Count == 0 ? UrlTypeEnum.All : UrlTypeEnum.Live, new SafeDictionary<int, M3UEntry>());
                            }

                            // Movie and series entries are recorded only for non-live accounts
                            // when random play is off.
                            if (AccountType != PortalType.Live && IsRandomEnabled == false)
                            {
                                if (!LastEntry.TryGetValue(UrlTypeEnum.Series, out var seriesEntries))
                                {
                                    seriesEntries = new SafeDictionary<int, M3UEntry>();
                                    LastEntry.Add(UrlTypeEnum.Series, seriesEntries);
                                }

                                if (!LastEntry.TryGetValue(UrlTypeEnum.Vod, out var vodEntries))
                                {
                                    vodEntries = new SafeDictionary<int, M3UEntry>();
                                    LastEntry.Add(UrlTypeEnum.Vod, vodEntries);
                                }

#pragma warning disable CS8602 // Dereference of a possibly null reference.
                                // Each entry is keyed by the dictionary's current count, so keys
                                // run 0, 1, 2 in the order of the data. Any entry that is not Vod,
                                // Live ones included, goes into the series dictionary.
                                foreach (var entry in from q in data
                                       where q != null
                                       select q)
                                {
                                    if (entry.UrlType == UrlTypeEnum.Vod)
                                    {
                                        vodEntries.Add(vodEntries.Count, entry);
                                    }
                                    else
                                    {
                                        seriesEntries.Add(seriesEntries.Count, entry);
                                    }
                                }
                            }
                        }

                        // For grouped data the matching view is filled from its own source only
                        // when that view is still empty, so calling again does not add duplicates.
                        if (isGroup)
                            switch (AccountType)
                            {
                                case PortalType.Live:
                                    {
                                        var collectionView = _liveSourceCollectionView;
                                        var sourceCollection = collectionView!.SourceCollection!;

                                        if (collectionView.Count == 0)
                                        {
                                            foreach (var source in from q in (ISafeList)sourceCollection
                                                                   where q != null
                                                                   select q)
                                            {
                                                // Each item is committed right after it is added,
                                                // since a ListCollectionView cannot start a new add
                                                // while another is pending.
                                                collectionView.AddNewItem(source);
                                                collectionView.CommitNew();
                                            }
                                        }
                                    
#pragma warning restore CS8602 // Dereference of a possibly null reference.
                                        break;
                                    }
                                case PortalType.Series:
                                    {
                                        var sourceCollection = SeriesSourceCollectionView.SourceCollection;
                                        var vodCount = SeriesSourceCollectionView.SourceCollection.TryGetCountFaster();

                                        if (vodCount == 0)
                                        {
                                            foreach (var source in from q in (ISafeList)sourceCollection
                                                                   where q != null
                                                                   select q)
                                            {
                                                _seriesSourceCollectionView.AddNewItem(source);
                                                _seriesSourceCollectionView.CommitNew();
                                            }

                                            // The mode is set only when this pass filled the view.
                                            _modeSeries = 300;
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        var sourceCollection = VodSourceCollectionView.SourceCollection;
                                        var vodCount = VodSourceCollectionView.SourceCollection.TryGetCountFaster();

                                        if (vodCount == 0)
                                        {
                                            foreach (var source in from q in (ISafeList)sourceCollection
                                                                   where q != null
                                                                   select q)
                                            {
                                                _vodSourceCollectionView.AddNewItem(source);
                                                _vodSourceCollectionView.CommitNew();
                                            }

                                            _modeVod = 300;
                                        }
                                        break;
                                    }
                            }
                    });
                }

                // The priority of the pool thread running this task is taken and passed on, so the
                // inner work runs at that level.
                var execPrio = Thread.CurrentThread.Priority;
                await Initialize().RunOnProcessPriority(execPrio);
            });
        }
    }
}
