/*
 * Handles mouse input on the player window, auto-hides the overlay controls, fills the track menus
 * and reacts to the end-of-playback modes. Mouse moves record when the pointer last really moved
 * and start _mouseMoveTimer. Each tick of that timer checks the idle time against a 2000 ms limit
 * and either fades the top bar, bottom bar and playlist arrow out or fades them back in. Leaving
 * the player backdates the last move so the next tick hides the controls at once. LoadAllTracks
 * rebuilds the track list from the player and enables a menu only when its type has more than one
 * track.
 */
using static belreren.AppSettings;
using libmpv.Extensions;
using libmpv.Player;
using libthemes.Shells;
using belreren.Helpers;
using belreren.M3U;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace belreren.Pages.VideoPlayer
{
    public partial class LocalPlayer : INotifyPropertyChanged
    {
        /// <summary>
        /// A left double click toggles fullscreen. A single click may auto-hide the playlist and,
        /// outside fullscreen, starts a window drag through the main window handle. Any exception
        /// is swallowed.
        /// </summary>
        private void HandleWindowMouseDown(object sender, MouseButtonEventArgs args)
        {
            try
            {
                if (args.ChangedButton == MouseButton.Left)
                {
                    if (args.ClickCount == 2)
                    {
                        DispatcherHelper.CheckInvokeOnUI(() => ToggleFullscreen());
                    }
                    else
                    {
                        if (TogglePlaylist && ConfigMng.Instance.AutohidePlaylist)
                        {
                            DispatcherHelper.CheckBeginInvokeOnUI(() => HidePlaylist_Click(sender, null));
                        }

                        if (_screenState != ScreenState.Fullscreen)
                        {
                            // Saving the press point means OnPlayerMouseMove measures later
                            // movement from here.
                            _lastMousePosition = args.GetPosition(this);

                            SysCommands.WindowDragMove(Main.HWnd);
                        }
                    }
                }
            }
            catch
            {
            }
        }
        private void OnPlayerMouseMove(object sender, MouseEventArgs args)
        {
            try
            {
                var currentMousePosition = args.GetPosition(this);
                // Only a change beyond AboutEquals' tolerance in either coordinate resets the idle
                // clock. A repeated event at the same point leaves it alone, so the controls can
                // still hide.
                if (!currentMousePosition.X.AboutEquals(_lastMousePosition.X) ||
                    !currentMousePosition.Y.AboutEquals(_lastMousePosition.Y))
                {
                    _lastMouseMoveTime = DateTime.UtcNow;
                }

                _lastMousePosition = currentMousePosition;

                // The tick handler stops the timer once it has hidden the controls, so any mouse
                // move has to restart it.
                if (!_mouseMoveTimer.IsEnabled)
                {
                    _mouseMoveTimer.Start();
                }
            }
            catch
            {
            }
        }
        private void OnPlayerMouseLeave(object sender, MouseEventArgs args)
        {
            try
            {
                // Backdating by 10 seconds, well past the 2000 ms limit, makes the next tick treat
                // the pointer as idle. The timer start below sits outside the try, so it runs even
                // if this fails.
                _lastMouseMoveTime = DateTime.UtcNow.Subtract(TimeSpan.FromSeconds(10));
            }
            catch
            {
            }

            _mouseMoveTimer.Start();
        }

        private void OnMouseIdleTimerTick(object sender, EventArgs e)
        {
            try
            {
                var hideDifference = DateTime.UtcNow.Subtract(_lastMouseMoveTime);
                // Hiding needs 2000 ms of idle time, the pointer off every panel and the menu
                // closed. Otherwise the controls fade back in, unless the bottom bar is already
                // fully opaque.
                if (hideDifference.TotalMilliseconds >= 2000 && !RightPanel.IsMouseOver && !BottomBar.IsMouseOver && !TopBar.IsMouseOver && !LocalPlayerMenu.IsOpen && !BorderShowList.IsMouseOver)
                {
                    if (!BottomBar.Opacity.AboutEquals(0))
                    {
                        // The storyboard is cloned so this Completed handler belongs to this run
                        // only and does not pile up on the shared _sbOpacityDown. The cursor is
                        // hidden only after the fade ends.
                        var sb = _sbOpacityDown.Clone();
                        sb.Completed += (_, _) =>
                        {
                            BorderShowList.Visibility = Visibility.Collapsed;
                            Cursor = Cursors.None;
                            Videoview.HideCursor();
                        };
                        sb.Begin(TopBar);
                        sb.Begin(BottomBar);

                        sb.Begin(BorderShowList);
                        // A right margin of -40 slides the playlist arrow off the right edge while
                        // it fades.
                        var marginRight = -40;
                        var animation = new ThicknessAnimation(new Thickness(0, 0, marginRight, 0), _thicknessDuration);
                        BorderShowList.BeginAnimation(MarginProperty, animation);
                        _mouseMoveTimer.Stop();
                    }
                    else
                    {
                        // The controls are already faded, so only the cursor needs hiding before
                        // the timer stops.
                        Videoview.HideCursor();
                        Cursor = Cursors.None;
                        _mouseMoveTimer.Stop();
                    }
                }
                else if (!BottomBar.Opacity.AboutEquals(1))
                {
                    Cursor = Cursors.Arrow;
                    Videoview.ShowCursor();
                    var sb = _sbOpacityUp.Clone();
                    sb.Begin(TopBar);
                    sb.Begin(BottomBar);

                    // The playlist arrow is brought back only while the right panel is hidden.
                    if (RightPanel.Visibility != Visibility.Visible)
                    {
                        var arrowStoryboard = _sbOpacityUpRightArrow.Clone();
                        BorderShowList.Visibility = Visibility.Visible;
                        arrowStoryboard.Begin(BorderShowList);
                        var marginRight = 0;
                        var animation = new ThicknessAnimation(new Thickness(0, 0, marginRight, 0), _thicknessDuration);
                        BorderShowList.BeginAnimation(MarginProperty, animation);
                    }
                }
            }
            catch
            {
            }
        }

        private void OnClockTimerTick(object sender, EventArgs e)
        {
            // The clock shows local time, unlike the UTC idle timestamps.
            var currentTime = DateTime.Now;
            DigClock.Hours = currentTime.Hour;
            DigClock.Minutes = currentTime.Minute;
            DigClock.Seconds = currentTime.Second;
        }
         
        /// <summary>
        /// For each type with two or more entries, every entry is appended, and the one whose Key
        /// matches the player's current track number as a string is marked current. For example,
        /// audio tracks "1" and "2" with AudioTrack 2 mark "2". A type with a single track appends
        /// nothing and leaves its menu's IsEnabled unchanged.
        /// </summary>
        private void LoadAllTracks()
        {
            TrackInfoClear();
            var trackInfo = _player.TrackList;
            if (trackInfo != null && trackInfo.Count > 0)
            {
                if (trackInfo.TryGetValue(TrackType.Video, out var videoTrack) && videoTrack != null && videoTrack.Count > 1)
                {
                    var tempVideoTrack = _player.VideoTrack;
                    videoTrack.ForEach(entry =>
                    {
                        TrackInfoAppend(TrackType.Video, entry, entry.Key == tempVideoTrack.ToString());
                    });
                    VideoTrackMenu.IsEnabled = true;
                }

                if (trackInfo.TryGetValue(TrackType.Audio, out var audioTrack) && audioTrack != null && audioTrack.Count > 1)
                
                {
                    var tempAudioTrack = _player.AudioTrack;
                    audioTrack.ForEach(entry =>
                    {
                        TrackInfoAppend(TrackType.Audio, entry, entry.Key == tempAudioTrack.ToString());
                    });
                    AudioTrackMenu.IsEnabled = true;
                }
                if (trackInfo.TryGetValue(TrackType.Subtitle, out var subTrack) && subTrack != null && subTrack.Count > 1)
                {
                    var tempSubTrack = _player.SubtitleTrack;
                    subTrack.ForEach(entry =>
                    {
                        TrackInfoAppend(TrackType.Subtitle, entry, entry.Key == tempSubTrack.ToString());
                    });
                    SubTrackMenu.IsEnabled = true;
                }
            }
        }
        private void OnPlaybackFinished()
        {
            // Clears the channel name and shows the finished message before ResetPlayer runs.
            FullChannelName.Text = StringExtensions.Empty;
            NotificationMessage = _playbackFinishedString;
            Log.Write("Playback Finished");
            ResetPlayer();
        }

        private void OnRepeatOne()
        {
            // Repeat-one replays CurrentEntry without waiting for PlayAsync to finish.
            PlayAsync(CurrentEntry);
            NotificationMessage = _repeatOneString;
        }

        private void OnShuffle()
        {
            ShuffleCurrent(true);
            NotificationMessage = _shuffleString;
        }

        private void OnRepeatAll()
        {
            // ItemSubDownload is disabled before moving on to the next entry.
            ItemSubDownload.IsEnabled = false;
            MoveCurrent(true);
            NotificationMessage = _repeatAllString;
        }
    }
}
