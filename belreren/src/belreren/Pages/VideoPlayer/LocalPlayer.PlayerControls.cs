/*
 * Wires the page's playback controls to the mpv player and to the lists in the Live, VOD, Series
 * and Favorites tabs. Player events keep the play toggle, notification text and the
 * `_positionUpdate` timer in step. Grid double-clicks and the next, previous and shuffle helpers
 * either play an entry or, for entries without a URL, drill into a deeper level tracked by
 * `_modeVod`, `_modeSeries` and `LastEntry`. The EPG and keyboard-help overlays open through a
 * storyboard resource and close through a clone of `_sbHideEpgControlOpacity`. Seeking pauses
 * playback and pushes the slider position to the player on a timer until the mouse is released.
 */
#region

using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using belreren.Events;
using belreren.Helpers;
using belreren.Language;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream;
using belreren.M3U.Xtream.Entities;
using libmpv;
using libmpv.Collections;
using libmpv.Extensions;
using libmpv.Player;

#endregion

namespace belreren.Pages.VideoPlayer;

public partial class LocalPlayer : INotifyPropertyChanged
{
    #region MpvPlayer

    /// <summary>
    /// On each tick, redraws the stream info overlay while media is loaded; once nothing is loaded,
    /// the timer stops itself and the overlay is replaced through `ShowText` with empty text, the
    /// same sequence `StopButton_Click` uses.
    /// </summary>
    private void StreamInfoTimerOnTick(object sender, EventArgs e)
    {
        DispatcherHelper.CheckInvokeOnUI(() =>
        {
            if (_player.IsMediaLoaded)
            {
                _player.ShowInfo();
            }
            else
            {
                _streamInfoTimer.Stop();
                _player.ShowText(string.Empty, LocalizedText.Get(-147265276));
            }
        });
    }

    /// <summary>
    /// Restarts the position timer straight away, then posts the toggle update to the UI thread.
    /// </summary>
    private void PlayerOnMediaResumed(object sender, EventArgs e)
    {
        _positionUpdate?.Start();

        DispatcherHelper.CheckBeginInvokeOnUI(() =>
        {
            // The guard skips the update when the toggle already shows playing, so the resumed
            // notification is not posted again.
            if (!ToggleIsPlaying)
            {
                ToggleIsPlaying = true;
                NotificationMessage = _playerPlaybackResumedString;
            }
        });
    }

    /// <summary>
    /// Mirror of the resumed handler: position updates stop first so the slider freezes, then the
    /// toggle and notification change on the UI thread only if they still show playing.
    /// </summary>
    private void PlayerOnMediaPaused(object sender, EventArgs e)
    {
        _positionUpdate?.Stop();

        DispatcherHelper.CheckBeginInvokeOnUI(() =>
        {
            if (ToggleIsPlaying)
            {
                ToggleIsPlaying = false;
                NotificationMessage = _playerPlaybackPausedString;
            }
        });
    }

    #endregion

    #region Screen Display Function

    //Toggle Fullscreen
    private void ToggleFullscreen()
    {
        // The resize grip is hidden on every call, in both directions; only `AlwaysTopIcon_Click`
        // makes it visible again, in PiP.
        GridResizeGrip.Visibility = Visibility.Collapsed;
        // The message is chosen from the state before the switch, so it names the transition about
        // to happen.
        NotificationMessage = !ToggleFullscreenState ? _playerFullscreenString : _playerRestoreScreenString;
        // `SwitchState` returns the resulting state, and the toggle is derived from that rather
        // than simply flipped.
        _screenState = MainWindow.SwitchState(ScreenState.Fullscreen); //-fullscreen switch
        ToggleFullscreenState = _screenState == ScreenState.Fullscreen; //- Status displays fullscreen status
        if (ToggleFullscreenState)
        {
            _playerWidth = AppSettings.Main.Width;
            _playerHeight = AppSettings.Main.Height;
        }
        else
        {
            // Outside fullscreen the player is made smaller than the main window, e.g. a 1280x720
            // window gives a 1276x684 player.
            _playerWidth = AppSettings.Main.Width - 4;
            _playerHeight = AppSettings.Main.Height - 36;
        }

        _player.Width = (int)_playerWidth;
        _player.Height = (int)_playerHeight;
        // Focus goes back to the video view after the resize; the null check skips this if the
        // view does not exist.
        Videoview?.Focus();
    }

    #endregion

    #region Data acquisition
    /// <summary>
    /// Sets the filter text to an empty string; anything bound to `FilterText` sees an empty
    /// filter.
    /// </summary>
    public void SearchBoxClear()
    {
        FilterText = string.Empty;
    }

    #endregion

    #region EPG TIME TABLE SUPPORT

    /// <summary>
    /// Turns a programme picked in the EPG timetable into a TV-archive `M3UEntry` and plays it. A
    /// null programme does nothing.
    /// </summary>
    private void EpgTimeTableView_OnSelectedItem(object sender, EpgDataTableEventArgs e)
    {
        var programme = e.EpgDataTableItem;
        if (programme != null)
        {
            // The index is one past the live list size, e.g. 50 live entries give index 51. The
            // title falls back to the current entry's title, or an empty string. The URL joins two
            // localized pieces around `programme.id`. Channel id, category and stop timestamp come
            // from the programme.
            PlayAsync(new M3UEntry
            {
                Index = _liveCollectionEntry.Count + 1,
                Title = programme.name.IsEmpty() ? CurrentEntry?.Title ?? string.Empty : programme.name,
                Url = libmpv.Extensions.StringExtensions.FastConcat(new[] { LocalizedText.Get(-147265374), programme.id, LocalizedText.Get(-147265347) }),
                LogoUrl = CurrentEntry?.LogoUrl ?? string.Empty,
                LogoSize = AppSettings.ConfigMng.Instance.LogoSize,
                Logo = _notAvailableBitmapLogo,
                LogoVisible = !IsLogoEnabled ? Visibility.Collapsed : Visibility.Visible,
                Id = programme.ch_id,
                Series = null,
                StreamType = null,
                Description = null,
                GenreId = programme.category,
                UseHttpTmpLink = 0,
                StopTimeTimestamp = programme.stop_timestamp,
                UrlType = UrlTypeEnum.TvArchive
            });
        }
    }

    private void CancelTimeTable_OnClick(object sender, EventArgs e)
    {
        // A clone of the shared hide storyboard is started, so each overlay gets its own instance
        // instead of reusing the one stored in the field.
        _sbHideEpgControlOpacity.Clone().Begin(EpgTimeTableView);
    }

    #endregion

    #region EPG DATA

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
        _sbHideEpgControlOpacity.Clone().Begin(EpgViewInfo);
    }

    #endregion

    #region Admin Station UI

    private void TimeTableButton_Click(object sender, RoutedEventArgs e)
    {
        // Opens the timetable only when it is hidden and has EPG data. When it is already visible
        // the button closes it. When it is hidden but empty, nothing happens.
        if (EpgTimeTableView.Visibility != Visibility.Visible && EpgTimeTableView.EpgData.Count > 0)
        {
            var timetableTitle = LanguageManager.GetLanguageValue(LocalizedText.Get(-147278870));
            // Uses the current entry's title when there is one, otherwise the title the player
            // reports for the media.
            var channelTitle = CurrentEntry != null ? CurrentEntry.Title : _player.MediaTitle;
            EpgTimeTableView.EpgChannelName = timetableTitle + ": " + channelTitle;
            // With no day selected yet, a localized default is filled in and today's option is
            // checked, so the timetable opens on a defined day.
            if (EpgTimeTableView.SelectedEpgData.IsEmpty())
            {
                EpgTimeTableView.SelectedEpgData = LocalizedText.Get(-147285332);
                EpgTimeTableView.IsCheckedToday = true;
            }

            GetStoryboardResource<Storyboard>(LocalizedText.Get(-147265328)).Begin(EpgTimeTableView);
        }
        else if (EpgTimeTableView.Visibility == Visibility.Visible)
        {
            CancelTimeTable_OnClick(sender, new EventArgs());
        }
    }

    private void EpgButton_Click(object sender, RoutedEventArgs e)
    {
        // Same toggle pattern as the timetable: it opens only with a non-null, non-empty EPG list
        // and closes when already visible.
        if (EpgListItems != null && EpgViewInfo.Visibility != Visibility.Visible && EpgListItems.Count > 0)
        {
            EpgViewInfo.EpgChannelName = "Guía Electronica: " + (CurrentEntry != null ? CurrentEntry.Title : _player.MediaTitle);
            GetStoryboardResource<Storyboard>(LocalizedText.Get(-147265328)).Begin(EpgViewInfo);
        }
        else if (EpgViewInfo.Visibility == Visibility.Visible)
        {
            CancelButton_OnClick(sender, new RoutedEventArgs());
        }
    }

    #endregion

    /// <summary>
    /// Subscribes the player event handlers and applies the user agent, network timeout, aspect
    /// ratio and proxy settings. Each call adds the handlers again, so it is meant to run once per
    /// player.
    /// </summary>
    private void InitializeEvent()
    {
        //MediaStateChanged
        _player.MediaPaused += PlayerOnMediaPaused;
        _player.MediaResumed += PlayerOnMediaResumed;
        _player.MediaLoaded += PlayerOnMediaLoaded;
        _player.MediaError += PlayerOnMediaError;
        _player.MediaFinished += PlayerOnMediaFinished;

        // A stored user agent takes priority. Otherwise, if the player's agent equals one specific
        // localized value, it is replaced by another localized value and remembered in
        // `_playerUserAgent`.
        if (!_playerUserAgent.IsEmpty())
        {
            _player.UserAgent = _playerUserAgent;
        }
        else if (_player.UserAgent.EqualsFast(LocalizedText.Get(-147265287)))
        {
            _playerUserAgent = LocalizedText.Get(-147263905);
            _player.UserAgent = _playerUserAgent;
        }

        _player.NetworkTimeout = AppSettings.ConfigMng.Instance.NetworkTimeout;

        //AR
        var aspectRatio = AppSettings.ConfigMng.Instance.AspectRatio;
        // The configured aspect index is used only when it is above 0 and below the item count
        // minus 2. With 6 menu items, only indices 1 to 3 are applied, and 0 leaves the player's
        // default in place.
        if (aspectRatio > 0 && aspectRatio < AspectMenu.Items.Count - 2)
        {
            var aspectItem = AspectMenu.Items[aspectRatio] as MenuItem;
            if (aspectItem != null)
            {
                var aspectName = aspectItem.Header.ToString();
                if (!aspectName.IsEmpty())
                {
                    // The menu item's header text is what gets passed to the player as the aspect
                    // ratio.
                    _player.AspectRatio = aspectName;

                    ((MenuItem)AspectMenu.Items[0]).IsChecked = false;
                    aspectItem.IsChecked = true;
                }
            }
        }

        // The proxy is handed to the player only when `IsHttp` accepts it.
        if (HttpProxy.IsHttp())
        {
            _player.HttpProxy = HttpProxy;
        }
    }

    #region Event Support

    /// <summary>
    /// Double-click the list to start playing
    /// </summary>
    private void FavoriteDataGrid_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // Any exception raised while resolving or starting playback is swallowed by the empty
        // catch below.
        try
        {
            // Unlike the other grids, favorites react only when exactly one row is selected.
            if (sender is DataGrid grid && grid.SelectedItems.Count == 1)
            {
                if (FavoriteSourceCollectionView.CurrentItem is M3UEntry m3uEntry)
                {
                    // If the favorite has a genre with a non-empty live list in `_liveDict`, the
                    // live entry with the same title is looked up. A clone of that entry is played
                    // instead, so playback uses the current live data and not the stored favorite.
                    if (!m3uEntry.GenreId.IsEmpty() && _liveDict.Count > 0 && _liveDict.TryGetValue(m3uEntry.GenreId, out var entries) && entries is { Count: > 0 })
                    {
                        //Live replacement
                        var entry = entries.Find(m => m.Title == m3uEntry.Title);
                        if (entry != null)
                        {
                            m3uEntry = entry.Clone();
                        }
                    }

                    PlayAsync(m3uEntry);
                }
            }
        }
        catch { /* ignored */ }
    }

    private void LiveDataGrid_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        try
        {
            if (sender is DataGrid grid && grid.SelectedItems.Count > 0)
            {
                if (LiveSourceCollectionView.CurrentItem is M3UEntry m3UEntry)
                {
                    // An entry without a URL is treated as a category. It is remembered in slot 1
                    // of `LastEntry` for Live, and `LiveItemSelected` loads its contents instead
                    // of playing.
                    if (m3UEntry.Url.IsEmpty())
                    {
                        LastEntry[UrlTypeEnum.Live][1] = m3UEntry;
                        LiveItemSelected(m3UEntry.Id, m3UEntry.Title);
                    }
                    else
                    {
                        PlayAsync(m3UEntry);
                    }
                }
            }
        }
        catch { /* ignored */ }
    }

    private void VodDataGrid_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        try
        {
            if (sender is DataGrid grid && grid.SelectedItems.Count > 0)
            {
                if (VodSourceCollectionView.CurrentItem is M3UEntry m3UEntry)
                {
                    // A VOD entry without a URL is saved under the current `_modeVod` level before
                    // drilling in. The level then goes up by one, e.g. level 0 stores slot 0 and
                    // the next drill-down uses level 1.
                    if (m3UEntry.Url.IsEmpty())
                    {
                        LastEntry[UrlTypeEnum.Vod][_modeVod] = m3UEntry;
                        VodItemSelected(m3UEntry.Id, m3UEntry.Title, _modeVod);
                        _modeVod++;
                    }
                    else
                    {
                        PlayAsync(m3UEntry);
                    }
                }
            }
        }
        catch { /* ignored */ }
    }

    private void SeriesDataGrid_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        try
        {
            if (sender is DataGrid grid && grid.SelectedItems.Count > 0)
            {
                if (SeriesSourceCollectionView.CurrentItem is M3UEntry m3UEntry)
                {
                    // For UserPass accounts, a URL-less entry drills down while `_modeSeries` is
                    // below 3 (levels 0 to 2), passing the entry id twice.
                    if (AccountType == PortalType.UserPass && m3UEntry.Url.IsEmpty() && _modeSeries < 3)
                    {
                        LastEntry[UrlTypeEnum.Series][_modeSeries] = m3UEntry;
                        SeriesItemSelected(m3UEntry.Id, m3UEntry.Id, m3UEntry.Title, _modeSeries);
                        _modeSeries++;
                    }
                    else
                    {
                        // For MAG accounts, drilling happens when the URL is empty or the level is
                        // below 4, even for entries that have a URL. `StreamType` is passed as the
                        // second argument, and the method returns without playing.
                        if (AccountType == PortalType.MAG)
                        {
                            if (m3UEntry.Url.IsEmpty() || _modeSeries < 4)
                            {
                                LastEntry[UrlTypeEnum.Series][_modeSeries] = m3UEntry;
                                SeriesItemSelected(m3UEntry.Id, m3UEntry.StreamType, m3UEntry.Title, _modeSeries);
                                _modeSeries++;
                                return;
                            }
                        }

                        // Reached for UserPass entries with a URL or at level 3 or above, and for
                        // MAG entries with a URL at level 4 or above.
                        PlayAsync(m3UEntry);
                    }
                }
            }
        }
        catch { /* ignored */ }
    }

    // Control events
    private void VideoSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Position updates stop so the periodic refresh does not fight the user's drag on the
        // slider.
        _positionUpdate.Stop();
        // The 500 ms seek timer is created lazily on the first press and reused afterwards. Each
        // tick pushes the slider's `PositionPlayer` value to the player on the UI thread.
        if (_contentUpdate == null)
        {
            _contentUpdate = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 0, 0, 500),
                IsEnabled = false
            };

            _contentUpdate.Tick += (s, ev) =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => { _player.Position = PositionPlayer; });
            };
        }
        else
        {
            _contentUpdate.Stop();
        }

        // Playback pauses while dragging; the timer then keeps seeking to the slider value every
        // half second.
        _player.Pause();
        _contentUpdate.Start();
    }

    private void VideoSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        // The final seek happens before the timer stops and playback resumes, so playback
        // continues from exactly where the slider was released.
        _player.Position = PositionPlayer;
        _contentUpdate?.Stop();
        _player.Resume();
        _positionUpdate.Start();
    }

    #endregion

    #region Button Event Support

    // Video list control
    private void ToggleMute_Click(object sender, RoutedEventArgs e)
    {
        // The new state is computed from the player's actual mute flag, not the toggle's value, so
        // the two cannot drift apart.
        ToggleIsMuted = !_player.IsMuted;
        _player.IsMuted = ToggleIsMuted;

        NotificationMessage = ToggleIsMuted ? _playerMutedString : _playerUnmutedString;
    }

    private void TogglePlay_Click(object sender, RoutedEventArgs e)
    {
        // Only the player is told to pause or resume; the toggle and notification follow through
        // the `MediaPaused` and `MediaResumed` handlers.
        if (_player.IsPlaying)
        {
            _player.Pause();
        }
        else
        {
            _player.Resume();
        }
    }

    private void RecallPlay_Click(object sender, RoutedEventArgs e)
    {
        if (RecallEntry != null)
        {
            PlayAsync(RecallEntry);
        }
    }

    // Play the selected program
    private void PlaySelectedCurrent()
    {
        // Plays or opens the current item of whichever tab is selected. It skips the item only
        // when it has the same `Index` as the current entry and the player is playing.
        M3UEntry item;
        if (LiveTabItem.IsSelected)
        {
            if (LiveDataGrid.Items.Count > 0)
            {
                item = LiveSourceCollectionView.CurrentItem as M3UEntry;
                if (item != null && (CurrentEntry == null || item.Index != CurrentEntry.Index || (item.Index == CurrentEntry.Index && !_player.IsPlaying)))
                {
                    // As in the double-click handlers, an entry without a URL opens its category
                    // instead of playing, but here no `LastEntry` slot is recorded.
                    if (item.Url.IsEmpty())
                    {
                        LiveItemSelected(item.Id, item.Title);
                    }
                    else
                    {
                        PlayAsync(item);
                    }
                }
            }
        }
        else if (VodTabItem.IsSelected)
        {
            if (VodDataGrid.Items.Count > 0)
            {
                item = VodSourceCollectionView.CurrentItem as M3UEntry;
                if (item != null && (CurrentEntry == null || item.Index != CurrentEntry.Index || (item.Index == CurrentEntry.Index && !_player.IsPlaying)))
                {
                    if (item.Url.IsEmpty())
                    {
                        VodItemSelected(item.Id, item.Title, _modeVod);
                        _modeVod++;
                    }
                    else
                    {
                        PlayAsync(item);
                    }
                }
            }
        }
        else if (SeriesTabItem.IsSelected)
        {
            if (SeriesDataGrid.Items.Count > 0)
            {
                item = SeriesSourceCollectionView.CurrentItem as M3UEntry;
                if (item != null && (CurrentEntry == null || item.Index != CurrentEntry.Index ||
                                     (item.Index == CurrentEntry.Index && !_player.IsPlaying)))
                {
                    // Uses the same UserPass and MAG drill-down limits as
                    // `SeriesDataGrid_PreviewMouseDoubleClick`.
                    if (AccountType == PortalType.UserPass && _modeSeries < 3 && item.Url.IsEmpty())
                    {
                        SeriesItemSelected(item.Id, item.Id, item.Title, _modeSeries);
                        _modeSeries++;
                    }
                    else
                    {
                        if (AccountType == PortalType.MAG)
                        {
                            if (item.Url.IsEmpty() || _modeSeries < 4)
                            {
                                SeriesItemSelected(item.Id, item.StreamType, item.Title, _modeSeries);
                                _modeSeries++;
                                return;
                            }
                        }

                        PlayAsync(item);
                    }
                }
            }
        }
        else if (FavoriteTabItem.IsSelected)
        {
            if (FavoriteDataGrid.Items.Count > 0)
            {
                item = FavoriteSourceCollectionView.CurrentItem as M3UEntry;
                // Favorites never drill down; a selected favorite is played directly, without the
                // live-entry replacement done on double-click.
                if (item != null)
                {
                    if (CurrentEntry == null || item.Index != CurrentEntry.Index || (item.Index == CurrentEntry.Index && !_player.IsPlaying))
                    {
                        PlayAsync(item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks a random entry from the selected tab's backing collection, scrolls the grid to it, and
    /// either plays it or shows its title. The grid's item count only gates the call, and the
    /// view's current position is left unchanged.
    /// </summary>
    private void ShuffleCurrent(bool isPlay)
    {
        M3UEntry item;
        if (LiveTabItem.IsSelected)
        {
            if (LiveDataGrid.Items.Count > 0)
            {
                // The random index comes from the backing list `_liveCollectionEntry`, not from
                // `LiveSourceCollectionView`.
                var randomIndex = _liveCollectionEntry.Count.GetRandomIndex(null);
                item = _liveCollectionEntry[randomIndex];
                if (item != null)
                {
                    LiveDataGrid.ScrollIntoView(item);
                    if (isPlay)
                    {
                        PlayAsync(item);
                    }
                    else
                    {
                        NotificationMessage = item.Title;
                    }
                }
            }
        }
        else if (VodTabItem.IsSelected)
        {
            if (VodDataGrid.Items.Count > 0)
            {
                var randomIndex = _vodCollectionEntry.Count.GetRandomIndex(null);
                item = _vodCollectionEntry[randomIndex];
                if (item != null)
                {
                    VodDataGrid.ScrollIntoView(item);
                    if (isPlay)
                    {
                        PlayAsync(item);
                    }
                    else
                    {
                        NotificationMessage = item.Title;
                    }
                }
            }
        }
        else if (SeriesTabItem.IsSelected)
        {
            if (SeriesDataGrid.Items.Count > 0)
            {
                var randomIndex = _seriesCollectionEntry.Count.GetRandomIndex(null);
                item = _seriesCollectionEntry[randomIndex];
                if (item != null)
                {
                    SeriesDataGrid.ScrollIntoView(item);
                    if (isPlay)
                    {
                        PlayAsync(item);
                    }
                    else
                    {
                        NotificationMessage = item.Title;
                    }
                }
            }
        }
        else if (FavoriteTabItem.IsSelected)
        {
            if (FavoriteDataGrid.Items.Count > 0)
            {
                var randomIndex = _favoriteCollectionEntry.Count.GetRandomIndex(null);
                item = _favoriteCollectionEntry[randomIndex];
                if (item != null)
                {
                    FavoriteDataGrid.ScrollIntoView(item);
                    if (isPlay)
                    {
                        PlayAsync(item);
                    }
                    else
                    {
                        NotificationMessage = item.Title;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Advances the selected tab's view by one, wrapping around, then plays the new current item or
    /// shows its title.
    /// </summary>
    private void MoveCurrent(bool isPlay)
    {
        M3UEntry item;
        if (LiveTabItem.IsSelected)
        {
            if (LiveDataGrid.Items.Count > 0)
            {
                // With 5 items, positions 0 to 3 move to the next item and position 4 wraps to the
                // first. A position of -1 (nothing current) moves next, to item 0.
                if (LiveDataGrid.Items.Count - 1 > LiveSourceCollectionView.CurrentPosition)
                {
                    LiveSourceCollectionView.MoveCurrentToNext();
                }
                else
                {
                    LiveSourceCollectionView.MoveCurrentToFirst();
                }

                item = LiveSourceCollectionView.CurrentItem as M3UEntry;
                if (item != null)
                {
                    LiveDataGrid.ScrollIntoView(item);
                    if (isPlay)
                    {
                        PlayAsync(item);
                    }
                    else
                    {
                        NotificationMessage = item.Title;
                    }
                }
            }
        }
        else if (VodTabItem.IsSelected)
        {
            if (VodDataGrid.Items.Count > 0)
            {
                if (VodDataGrid.Items.Count - 1 > VodSourceCollectionView.CurrentPosition)
                {
                    VodSourceCollectionView.MoveCurrentToNext();
                }
                else
                {
                    VodSourceCollectionView.MoveCurrentToFirst();
                }

                item = VodSourceCollectionView.CurrentItem as M3UEntry;
                if (item != null)
                {
                    VodDataGrid.ScrollIntoView(item);
                    if (isPlay)
                    {
                        PlayAsync(item);
                    }
                    else
                    {
                        NotificationMessage = item.Title;
                    }
                }
            }
        }
        else if (SeriesTabItem.IsSelected)
        {
            if (SeriesDataGrid.Items.Count > 0)
            {
                if (SeriesDataGrid.Items.Count - 1 > SeriesSourceCollectionView.CurrentPosition)
                {
                    SeriesSourceCollectionView.MoveCurrentToNext();
                }
                else
                {
                    SeriesSourceCollectionView.MoveCurrentToFirst();
                }

                item = SeriesSourceCollectionView.CurrentItem as M3UEntry;
                if (item != null)
                {
                    SeriesDataGrid.ScrollIntoView(item);
                    if (isPlay)
                    {
                        PlayAsync(item);
                    }
                    else
                    {
                        NotificationMessage = item.Title;
                    }
                }
            }
        }
        else if (FavoriteTabItem.IsSelected)
        {
            if (FavoriteDataGrid.Items.Count > 0)
            {
                if (FavoriteDataGrid.Items.Count - 1 > FavoriteSourceCollectionView.CurrentPosition)
                {
                    FavoriteSourceCollectionView.MoveCurrentToNext();
                }
                else
                {
                    FavoriteSourceCollectionView.MoveCurrentToFirst();
                }

                item = FavoriteSourceCollectionView.CurrentItem as M3UEntry;
                if (item != null)
                {
                    FavoriteDataGrid.ScrollIntoView(item);
                    if (isPlay)
                    {
                        PlayAsync(item);
                    }
                    else
                    {
                        NotificationMessage = item.Title;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Steps the selected tab's view back by one without wrapping. At position 0 or below, nothing
    /// changes and nothing is played or announced.
    /// </summary>
    private void PreviousCurrent(bool isPlay)
    {
        M3UEntry item;
        if (LiveTabItem.IsSelected)
        {
            if (LiveDataGrid.Items.Count > 0)
            {
                if (LiveSourceCollectionView.CurrentPosition > 0)
                {
                    LiveSourceCollectionView.MoveCurrentToPrevious();
                    item = LiveSourceCollectionView.CurrentItem as M3UEntry;
                    if (item != null)
                    {
                        LiveDataGrid.ScrollIntoView(item);
                        if (isPlay)
                        {
                            PlayAsync(item);
                        }
                        else
                        {
                            NotificationMessage = item.Title;
                        }
                    }
                }
            }
        }
        else if (VodTabItem.IsSelected)
        {
            if (VodDataGrid.Items.Count > 0)
            {
                if (VodSourceCollectionView.CurrentPosition > 0)
                {
                    VodSourceCollectionView.MoveCurrentToPrevious();
                    item = VodSourceCollectionView.CurrentItem as M3UEntry;
                    if (item != null)
                    {
                        VodDataGrid.ScrollIntoView(item);
                        if (isPlay)
                        {
                            PlayAsync(item);
                        }
                        else
                        {
                            NotificationMessage = item.Title;
                        }
                    }
                }
            }
        }
        else if (SeriesTabItem.IsSelected)
        {
            if (SeriesDataGrid.Items.Count > 0)
            {
                if (SeriesSourceCollectionView.CurrentPosition > 0)
                {
                    SeriesSourceCollectionView.MoveCurrentToPrevious();
                    item = SeriesSourceCollectionView.CurrentItem as M3UEntry;
                    if (item != null)
                    {
                        SeriesDataGrid.ScrollIntoView(item);
                        if (isPlay)
                        {
                            PlayAsync(item);
                        }
                        else
                        {
                            NotificationMessage = item.Title;
                        }
                    }
                }
            }
        }
        else if (FavoriteTabItem.IsSelected)
        {
            if (FavoriteDataGrid.Items.Count > 0)
            {
                if (FavoriteSourceCollectionView.CurrentPosition > 0)
                {
                    FavoriteSourceCollectionView.MoveCurrentToPrevious();
                    item = FavoriteSourceCollectionView.CurrentItem as M3UEntry;
                    if (item != null)
                    {
                        FavoriteDataGrid.ScrollIntoView(item);
                        if (isPlay)
                        {
                            PlayAsync(item);
                        }
                        else
                        {
                            NotificationMessage = item.Title;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    ///  Go to the next program
    /// </summary>
    private void NextButton_Click(object sender, RoutedEventArgs e)
    {
        // Advances with wrap-around and plays the next entry.
        MoveCurrent(true);
    }

    /// <summary>
    /// Go to the Previous program
    /// </summary>
    private void PreviousButton_Click(object sender, RoutedEventArgs e)
    {
        // Steps back and plays; does nothing at the start of the list.
        PreviousCurrent(true);
    }

    /// <summary>
    /// Stop playback
    /// </summary>
    private void StopButton_Click(object sender, RoutedEventArgs e)
    {
        // Repeat is turned off and the current entry cleared first, before the player is torn
        // down.
        IsRepeatEnabled = false;
        CurrentEntry = null;

        if (_player != null)
        {
            // An active recording is stopped through its own handler before the player is reset.
            if (_player.IsMediaLoaded && _player.IsRecording)
            {
                RecordingStop_Click(null, new RoutedEventArgs());
            }

            // The info overlay is cleared the same way as when its timer finds no media loaded.
            if (_streamInfoTimer.IsEnabled)
            {
                _streamInfoTimer.Stop();
                _player.ShowText(string.Empty, LocalizedText.Get(-147265276));
            }

            // The log line and the stopped notification appear only if something was actually
            // playing.
            if (_player.IsPlaying)
            {
                AppSettings.Log.Write(LocalizedText.Get(-147265266));
                NotificationMessage = _playerPlaybackStoppedString;
            }

            _positionUpdate.Stop();
            ResetPlayer();
            FullChannelName.Text = string.Empty;
        }

        // The UI reset below runs even when `_player` is null: the toggle, the logos in all three
        // places, and the EPG list.
        ToggleIsPlaying = false;
        LogoImg.Visibility = Visibility.Collapsed;
        NotificationsEpgInfo.LogoImage.Visibility = Visibility.Collapsed;
        LogoImg.Source = null;
        NotificationsEpgInfo.LogoImage.Source = null;
        EpgViewInfo.LogoChannelView.Source = null;
        EpgViewInfo.LogoChannelView.Visibility = Visibility.Collapsed;
        CurrentEntry = null;
        EpgListItems?.Clear();
    }

    /// <summary>
    /// Full screen
    /// </summary>
    private void Fullscreen_Click(object sender, RoutedEventArgs e)
    {
        // Routes the toggle through `DispatcherHelper` so the window switch and resize run on the
        // UI thread.
        DispatcherHelper.CheckInvokeOnUI(() =>
        {
            ToggleFullscreen();
        });
    }

    /// <summary>
    /// Small interface  
    /// </summary>
    private void AlwaysTopIcon_Click(object sender, RoutedEventArgs e)
    {
        // Switches in or out of PiP. The resize grip is visible only in PiP, and the notification
        // joins the PiP label, a localized separator and a header that depends on the resulting
        // state.
        _screenState = MainWindow.SwitchState(ScreenState.PiP);
        GridResizeGrip.Visibility = _screenState == ScreenState.PiP ? Visibility.Visible : Visibility.Collapsed;
        var pipHeader = _screenState == ScreenState.PiP ? LocalizedText.Get(-147259517) : LocalizedText.Get(-147265205);
        NotificationMessage = _playerPiPString + LocalizedText.Get(-147275033) + pipHeader;
    }

    /// <summary>
    ///  Return
    /// </summary>
    private void BackGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Both back actions call `Return` with `false`.
        Return(false);
    }

    private void BackAccounts_Click(object sender, RoutedEventArgs e)
    {
        Return(false);
    }

    #endregion

    #region KeyboardControl INFO

    /// <summary>
    /// Hides the keyboard help using a fresh clone of the shared hide storyboard.
    /// </summary>
    private void CancelInfoKeyboardControl_OnClick(object sender, RoutedEventArgs e)
    {
        _sbHideEpgControlOpacity.Clone().Begin(KeyboardControlInfo);
    }

    private void InfoKeyboardControl_Click(object sender, RoutedEventArgs e)
    {
        // Toggles the keyboard help: shows it with the storyboard resource when it is not visible,
        // otherwise closes it.
        if (KeyboardControlInfo.Visibility != Visibility.Visible)
        {
            GetStoryboardResource<Storyboard>(LocalizedText.Get(-147265328)).Begin(KeyboardControlInfo);
        }
        else if (KeyboardControlInfo.Visibility == Visibility.Visible)
        {
            CancelInfoKeyboardControl_OnClick(sender, new RoutedEventArgs());
        }
    }

    #endregion
}
