using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using libmpv.Extensions;
using libmpv.VistaDialog;
using belreren.Controls.Subtitles;
using belreren.Extensions;
using belreren.Scheduling;

namespace belreren.Pages.VideoPlayer
{
    /// <summary>
    /// The bodies only App.Player.PlayerPage (another version of this page) holds, joined here
    /// under the names LocalPlayer calls or wires; PlayerPage's own names where LocalPlayer has
    /// none. Its hidden strings keep their ids, read through the LocalizedText stand-in.
    /// </summary>
    public partial class LocalPlayer
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Ctrl+A and the aspect menu's last item: checks the next ratio, wrapping to the default
        /// (item 0) after the last.
        /// </summary>
        private void CycleAspectRatio_Click(object sender, RoutedEventArgs e)
        {
            var checkedIndex = -1;
            for (var i = 0; i < AspectMenu.Items.Count; i++)
            {
                if (AspectMenu.Items[i] is MenuItem item && item.IsChecked)
                {
                    checkedIndex = i;
                    break;
                }
            }
            // The last two menu entries (the separator and this item) are never reached by
            // cycling. When the checked item is the last ratio, or nothing is checked, the
            // selection wraps back to the first item.
            if (checkedIndex != -1 && checkedIndex < AspectMenu.Items.Count - 3)
            {
                ((MenuItem)AspectMenu.Items[checkedIndex]).IsChecked = false;
                if (AspectMenu.Items[checkedIndex + 1] is MenuItem menuItem)
                {
                    SetAspectRatio(menuItem, e);
                }
            }
            else if (AspectMenu.Items[0] is MenuItem firstItem)
            {
                SetAspectRatio(firstItem, e);
            }
        }

        /// <summary>
        /// An aspect menu item: its header is the ratio mpv is given; item 0, the default, gives
        /// "-1" (no override). The index is kept in the settings for the next start.
        /// </summary>
        private void SetAspectRatio(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)sender;
            var index = AspectMenu.Items.IndexOf(menuItem);
            var aspectRatio = index == 0 ? "-1" : menuItem.Header.ToString();
            _player.AspectRatio = aspectRatio;
            for (var i = 0; i < AspectMenu.Items.Count; i++)
            {
                if (AspectMenu.Items[i] is MenuItem item)
                {
                    item.IsChecked = i == index;
                }
            }
            AppSettings.ConfigMng.Instance.AspectRatio = index;
            NotificationMessage = _playerAspectRatioString + menuItem.Header;
        }

        /// <summary>
        /// The clock's menu items, whose Uid 0 to 3 is a corner.
        /// </summary>
        private void SetDigitalClockAlignment(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem menuItem))
            {
                return;
            }
            // Uid values 0 to 3 are the four corners. Any other value leaves the clock where it is,
            // but it is still saved.
            int alignment = FastNumber.ParseInt(menuItem.Uid);
            switch (alignment)
            {
                case 0:
                    DigClock.HorizontalAlignment = HorizontalAlignment.Right;
                    DigClock.VerticalAlignment = VerticalAlignment.Top;
                    // Bottom corners use a larger margin than top ones, 110 against 50, which keeps
                    // the clock above the controls panel.
                    DigClock.Margin = new Thickness(0.0, 50.0, 50.0, 0.0);
                    break;
                case 1:
                    DigClock.HorizontalAlignment = HorizontalAlignment.Right;
                    DigClock.VerticalAlignment = VerticalAlignment.Bottom;
                    DigClock.Margin = new Thickness(0.0, 0.0, 50.0, 110.0);
                    break;
                case 2:
                    DigClock.HorizontalAlignment = HorizontalAlignment.Left;
                    DigClock.VerticalAlignment = VerticalAlignment.Top;
                    DigClock.Margin = new Thickness(50.0, 50.0, 0.0, 0.0);
                    break;
                case 3:
                    DigClock.HorizontalAlignment = HorizontalAlignment.Left;
                    DigClock.VerticalAlignment = VerticalAlignment.Bottom;
                    DigClock.Margin = new Thickness(50.0, 0.0, 0.0, 110.0);
                    break;
            }
            int digitalClockAlignment = AppSettings.ConfigMng.Instance.DigitalClockAlignment;
            // The check marks move only when both the saved and the new index fall inside the four
            // corner items. The old index has to be read before it is overwritten below.
            if (DigClock.ContextMenu != null && digitalClockAlignment < 4 && alignment < 4)
            {
                ((MenuItem)DigClock.ContextMenu.Items[digitalClockAlignment]).IsChecked = false;
                ((MenuItem)DigClock.ContextMenu.Items[alignment]).IsChecked = true;
            }
            AppSettings.ConfigMng.Instance.DigitalClockAlignment = alignment;
        }

        /// <summary>
        /// Stops whatever plays and puts the controls back to their no-media state.
        /// </summary>
        private void ResetPlayer()
        {
            // An overlay shown by FileStreamInfo_Click is cleared by sending empty text.
            if (_streamInfoTimer != null && _streamInfoTimer.IsEnabled)
            {
                _streamInfoTimer.Stop();
                _player.ShowText(StringExtensions.Empty, LocalizedText.Get(-147265276));
            }
            ItemSubDownload.IsEnabled = false;
            IsBuffering = false;
            EpgNotification = null;
            LogoImg.Visibility = Visibility.Collapsed;
            LogoImg.Source = null;
            _positionUpdate?.Stop();
            // StopButton_Click stops the position timer before it calls this, so the player is
            // stopped whether or not the timer ran.
            _player.Stop();
            TrackInfoClear();
            ToggleIsPlaying = false;
            PositionPlayer = 0.0;
            DurationPlayer = 0.0;
            MediaLoadedVisibility = Visibility.Collapsed;
            MenuRecording.IsChecked = false;
            DurationTime = StringExtensions.Empty;
            PositionTime = StringExtensions.Empty;
        }

        /// <summary>
        /// Key I: the stream info overlay, shown each second until clicked again.
        /// </summary>
        private void FileStreamInfo_Click(object sender, RoutedEventArgs e)
        {
            // Shows the info overlay only for loaded media. A second call hides it whenever the
            // timer is running, whether or not media is loaded.
            if (_player.IsMediaLoaded && !_streamInfoTimer.IsEnabled)
            {
                _streamInfoTimer.Start();
                _player.ShowInfo();
            }
            else if (_streamInfoTimer.IsEnabled)
            {
                _streamInfoTimer.Stop();
                _player.ShowText(StringExtensions.Empty, LocalizedText.Get(-147265276));
            }
        }

        /// <summary>
        /// Key T.
        /// </summary>
        private void OnTakeScreenshotClick(object sender, RoutedEventArgs e)
        {
            // Ignored while busy or not playing. The busy flag is always cleared in finally, even
            // when the snapshot throws.
            if (IsCaptureInProgress || !_player.IsPlaying)
            {
                return;
            }
            IsCaptureInProgress = true;
            try
            {
                // When no folder is set, a default under the user's documents folder is filled in
                // and stored in the settings.
                if (AppSettings.ConfigMng.Instance.SnapshotsLocation.IsEmpty())
                {
                    AppSettings.ConfigMng.Instance.SnapshotsLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), LocalizedText.Get(1330202340), LocalizedText.Get(1330202949));
                }
                _player.TakeSnapshot(AppSettings.ConfigMng.Instance.SnapshotsLocation.GetCaptureFilePath(LocalizedText.Get(1330216574), LocalizedText.Get(1330216557)));
                NotificationMessage = LocalizedText.Get(1330216551);
            }
            catch (Exception ex)
            {
                NotificationMessage = string.Format(LocalizedText.Get(1330216371), ex.GetType(), ex.Message);
            }
            finally
            {
                IsCaptureInProgress = false;
            }
        }

        /// <summary>
        /// Ctrl+S: a subtitle file for the playing media.
        /// </summary>
        private void OnOpenSubtitleClick(object sender, RoutedEventArgs e)
        {
            // Subtitles can be added only to loaded media. Any existing subtitle is removed before
            // the new one is added.
            if (_player == null || !_player.IsMediaLoaded)
            {
                return;
            }
            var dialog = new VistaOpenFileDialog
            {
                Multiselect = false,
                Title = LocalizedText.Get(1330185509),
                RestoreDirectory = true,
                Filter = LocalizedText.Get(1330185553)
            };
            if (dialog.ShowDialog(AppSettings.Main) == true)
            {
                new SubtitleApplyContext { SubtitlePath = dialog.FileName, Owner = this }.ApplySubtitle();
            }
        }

        /// <summary>
        /// Ctrl+D: the subtitles search panel.
        /// </summary>
        private void SubDownload_Click(object sender, RoutedEventArgs e)
        {
            if (_player.IsMediaLoaded)
            {
                GetStoryboardResource<Storyboard>("clock").Clone().Begin(SubDownloader);
            }
        }

        private void SubDownloader_OnCancelSubDownloaderClick(object sender, RoutedEventArgs e)
        {
            _sbHideEpgControlOpacity.Clone().Begin(SubDownloader);
        }

        private void OnSubtitleDownloaded(object sender, DownloadedSubEventArgs e)
        {
            // An empty file path is ignored.
            if (_player.IsMediaLoaded && e.FilePath.IsNotEmpty())
            {
                new SubtitleApplyContext { SubtitlePath = e.FilePath, Owner = this }.ApplySubtitle();
            }
        }

        /// <summary>
        /// Key C: shows or hides the clock; the choice is kept in the settings.
        /// </summary>
        private void DigitalClockButton_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.ConfigMng.Instance.IsDigitalClock = !AppSettings.ConfigMng.Instance.IsDigitalClock;
            if (AppSettings.ConfigMng.Instance.IsDigitalClock)
            {
                // The clock is seeded with the current time so it shows right before the first
                // timer tick.
                OnClockTimerTick(this, EventArgs.Empty);
                _clockTimer.Start();
                GetStoryboardResource<Storyboard>("clock").Clone().Begin(DigClock);
            }
            else
            {
                _clockTimer.Stop();
                _sbHideEpgControlOpacity.Clone().Begin(DigClock);
            }
        }

        /// <summary>
        /// The repeat button: off, repeat one, shuffle, repeat all, and off again.
        /// </summary>
        private void CycleRepeatMode(object sender, RoutedEventArgs e)
        {
            switch (RepeatMode)
            {
                case RepeatModeKind.None:
                    RepeatMode = RepeatModeKind.RepeatOne;
                    RepeatPath.Data = _playerRepeatOne;
                    NotificationMessage = _repeatOneString;
                    break;
                case RepeatModeKind.RepeatOne:
                    RepeatMode = RepeatModeKind.Shuffle;
                    RepeatPath.Data = _playerRepeatShuffle;
                    NotificationMessage = _shuffleString;
                    break;
                case RepeatModeKind.Shuffle:
                    RepeatMode = RepeatModeKind.Cycle;
                    RepeatPath.Data = _playerRepeatAll;
                    NotificationMessage = _repeatAllString;
                    break;
                default:
                    RepeatMode = RepeatModeKind.None;
                    RepeatPath.Data = _playerRepeatOff;
                    NotificationMessage = _repeatOffString;
                    break;
            }
            AppSettings.ConfigMng.Instance.RepeatMode = (int)RepeatMode;
        }

        /// <summary>
        /// Stops a recording; PlayAsync and StopButton_Click call it before the stream changes.
        /// </summary>
        private void RecordingStop_Click(object sender, RoutedEventArgs e)
        {
            MenuRecording.IsChecked = false;
            // Paused or ended too: mpv keeps stream-record set, and the next file would overwrite
            // the recording.
            if (_player.IsRecording)
            {
                _player.StopRecording();
                NotificationMessage = LocalizedText.Get(1330185341);
            }
            // Runs even when nothing was recording, so calling this always cancels pending
            // schedules.
            _recTimer?.Stop();
            if (SchedulerService.HasScheduledTasks())
            {
                SchedulerService.ClearSchedules();
            }
        }

        private void OnContrastChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The player receives the value truncated to a whole number, e.g. 12.7 becomes 12,
            // while the settings keep 12.7.
            _player.Contrast = (long)e.NewValue;
            AppSettings.ConfigMng.Instance.Contrast = e.NewValue;
        }

        private void OnBrightnessChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _player.Brightness = (long)e.NewValue;
            AppSettings.ConfigMng.Instance.Brightness = e.NewValue;
        }

        private void OnSaturationChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _player.Saturation = (long)e.NewValue;
            AppSettings.ConfigMng.Instance.Saturation = e.NewValue;
        }

        private void OnHueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _player.Hue = (long)e.NewValue;
            AppSettings.ConfigMng.Instance.Hue = e.NewValue;
        }

        private void ResetContrast(object sender, RoutedEventArgs e)
        {
            // The slider is also set to 0, so the UI and the saved value stay in step with the
            // player.
            _player.Contrast = 0L;
            ContrastSlider.Value = 0.0;
            AppSettings.ConfigMng.Instance.Contrast = 0.0;
        }

        private void ResetBrightness(object sender, RoutedEventArgs e)
        {
            _player.Brightness = 0L;
            BrightnessSlider.Value = 0.0;
            AppSettings.ConfigMng.Instance.Brightness = 0.0;
        }

        private void ResetSaturation(object sender, RoutedEventArgs e)
        {
            _player.Saturation = 0L;
            SaturationSlider.Value = 0.0;
            AppSettings.ConfigMng.Instance.Saturation = 0.0;
        }

        private void ResetHue(object sender, RoutedEventArgs e)
        {
            _player.Hue = 0L;
            HueSlider.Value = 0.0;
            AppSettings.ConfigMng.Instance.Hue = 0.0;
        }

        /// <summary>
        /// The arrow shown while the playlist is hidden.
        /// </summary>
        private void OnPlaylistMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (RightPanel.Visibility != Visibility.Visible)
            {
                ClickTogglePlaylist();
            }
        }

        private void OnPlaylistButtonClick(object sender, RoutedEventArgs e)
        {
            ClickTogglePlaylist();
        }

        /// <summary>
        /// Key L: shows the playlist, or hides it when it shows.
        /// </summary>
        private void ClickTogglePlaylist()
        {
            // Calling this while the playlist is visible hides it instead, so it acts as a toggle.
            if (RightPanel.Visibility == Visibility.Visible)
            {
                HidePlaylist_Click(null, new RoutedEventArgs());
                return;
            }
            _sbOpacityDown.Clone().Begin(BorderShowList);
            // The arrow is pushed 40 px to the right while the panel's margin animates back to 0.
            double marginRight = -40.0;
            BorderShowList.BeginAnimation(FrameworkElement.MarginProperty, new ThicknessAnimation(new Thickness(0.0, 0.0, marginRight, 0.0), _thicknessDuration));
            BorderShowList.Visibility = Visibility.Collapsed;
            RightPanel.Visibility = Visibility.Visible;
            _sbShowPlaylistAnimator.Clone().Begin(RightPanel);
            RightPanel.BeginAnimation(FrameworkElement.MarginProperty, new ThicknessAnimation(new Thickness(0.0, 0.0, 0.0, 0.0), _thicknessDuration));
            Cursor = Cursors.Arrow;
            NotificationMessage = _playerPlaylistOnString;
            TogglePlaylist = true;
        }

        private void HidePlaylist_Click(object sender, RoutedEventArgs e)
        {
            var storyboard = _sbOpacityDownPlaylist.Clone();
            storyboard.Completed += (s, args) =>
            {
                RightPanel.Visibility = Visibility.Collapsed;
                BorderShowList.Visibility = Visibility.Visible;
                _sbOpacityUpRightArrow.Clone().Begin(BorderShowList);
                BorderShowList.BeginAnimation(FrameworkElement.MarginProperty, new ThicknessAnimation(new Thickness(0.0), _thicknessDuration));
            };
            storyboard.Begin(RightPanel);
            // This is -PlaylistWidth, e.g. 300 gives a right margin of -300, so the panel slides
            // out by its own width.
            double marginRight = AppSettings.ConfigMng.Instance.PlaylistWidth - AppSettings.ConfigMng.Instance.PlaylistWidth * 2.0;
            RightPanel.BeginAnimation(FrameworkElement.MarginProperty, new ThicknessAnimation(new Thickness(0.0, 0.0, marginRight, 0.0), _thicknessDuration));
            NotificationMessage = _playerPlaylistOffString;
            TogglePlaylist = false;
            PlayerPage.Focus();
        }

        /// <summary>
        /// The resize grip shown in picture-in-picture: the window's right and bottom edges follow
        /// the pointer.
        /// </summary>
        private void OnGridMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Grid grid)
            {
                _resizeInProcess = true;
                grid.CaptureMouse();
            }
        }

        private void OnGridMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Grid grid)
            {
                _resizeInProcess = false;
                grid.ReleaseMouseCapture();
            }
        }

        private void OnGridMouseMove(object sender, MouseEventArgs e)
        {
            if (!_resizeInProcess || !(sender is Grid grid))
            {
                return;
            }
            // The window is resized so its right and bottom edges follow the pointer plus 5 px.
            // Results that are not above 5 px are ignored.
            Point position = e.GetPosition(AppSettings.Main);
            double width = position.X;
            double height = position.Y;
            grid.CaptureMouse();
            width += 5.0;
            if (width > 5.0)
            {
                AppSettings.Main.Width = width;
            }
            height += 5.0;
            if (height > 5.0)
            {
                AppSettings.Main.Height = height;
            }
        }
    }
}
