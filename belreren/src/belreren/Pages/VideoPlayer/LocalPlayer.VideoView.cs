using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

using System.Windows.Markup;

using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using belreren.Helpers;
using libmpv.Collections;
using libmpv.Player;
using libmpv.Extensions;
using libthemes.Interactivity;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.EPGPopup;
namespace belreren.Pages.VideoPlayer
{
    /// <summary>
    /// Logica di interazione per LocalPlayer.xaml
    /// </summary>

    public partial class LocalPlayer : INotifyPropertyChanged
    {
        private void VideoView_Loaded(object sender, RoutedEventArgs e)
        {

            _thicknessDuration = new Duration(TimeSpan.FromMilliseconds(300));

            ItemCopyToClipboard.IsEnabled = false;
            NotificationPlayerInfo.Visibility = Visibility.Collapsed;


            
            PlayerFont = AppSettings.ConfigMng.Instance.PlayerFontSize;


   
            DigClock.ClockFontSize = AppSettings.ConfigMng.Instance.DigitalClockFontSize;

            VideoTrackMenu.IsEnabled = false;
            AudioTrackMenu.IsEnabled = false;
            SubTrackMenu.IsEnabled = false;
            ItemSubDownload.IsEnabled = false;
            AspectMenu.IsEnabled = false;
            CropMenu.IsEnabled = false;

            // The timers are created stopped and are started elsewhere; the position refresh runs
            // twice a second.
            _positionUpdate = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromMilliseconds(500), IsEnabled = false };
            _positionUpdate.Tick += PositionUpdateOnTick;

            _recTimer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromSeconds(2), IsEnabled = false };
            _recTimer.Tick += OnRecTimerOnTick;

            _streamInfoTimer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromSeconds(1), IsEnabled = false };
            _streamInfoTimer.Tick += StreamInfoTimerOnTick;

            MaxVolume = AppSettings.ConfigMng.Instance.MaxVolume;

            // A stored maximum of zero or less falls back to 130 and is written back, so the next
            // start reads a usable value.
            if (MaxVolume <= 0)
            {
                MaxVolume = 130;
                AppSettings.ConfigMng.Instance.MaxVolume = MaxVolume;
            }

            VolumePlayer = AppSettings.ConfigMng.Instance.Volume;

            // The saved volume is clamped to the maximum before the player is built, so playback
            // never starts above it.
            if(VolumePlayer> _maxVolume) {
                AppSettings.ConfigMng.Instance.Volume = _maxVolume;
                VolumePlayer = _maxVolume;
            }
     
            _playerWidth = AppSettings.Main.Width;
            _playerHeight = AppSettings.Main.Height;
     
            var mpv = new MpvPlayer
            {
                MaxVolume = _maxVolume, 
                Volume = _volumePlayer, 
                AutoPlay = true, 
                KeepOpen = KeepOpen.Yes, 
                Width = (int)_playerWidth,
                Height = (int)_playerHeight
            };


            Player = mpv;
        

            // Everything below uses _player; a null player ends loading with an exception instead
            // of running on.
            if (_player != null) {
                _player.OsdFontSize =  25;
                _player.OsdColor = "#FFFFFFFF";
                _player.OsdBorderSize = 2;
                _player.OsdBorderColor = "#FF000000";


                _player.IsDeinterlace = AppSettings.ConfigMng.Instance.Deinterlace;
                DeinterlaceMenu.IsChecked = AppSettings.ConfigMng.Instance.Deinterlace;
 
     
                string configFile = Path.Combine(AppSettings.BaseDirectory, "mpv.conf");
    
                _player.LoadConfig(configFile);

                string scriptsPath = Path.Combine(AppSettings.BaseDirectory, "scripts");
    
                _player.LoadScripts(scriptsPath);

                // Keeps an mpv window open with no video loaded, so the logo and on-screen text
                // have somewhere to draw before the first file.
                _player.Command("set", "force-window", "yes");
                _player.ShowLogo();
            }
            else
            {
                throw new ArgumentNullException("_mpvPlayer");
            }
        

            
            if(!_playerDeinterlace.IsEmpty()) {
                DeinterlaceMenu.Header = _playerDeinterlace.TrimFast(':');
            }


            var deviceList = _player.AudioDeviceList();

            // The device menu stays disabled when the player reports no devices or a null list.
            AudioDeviceMenu.IsEnabled = false;
            if (deviceList != null && deviceList.Count > 0)
            {

                string currentDevice;
   
                // With no saved device, the player's current one is adopted and saved, with an
                // empty name stored as "auto"; otherwise the saved device is pushed to the player.
                if(AppSettings.ConfigMng.Instance.AudioDevice.IsEmpty()) {
                    currentDevice = _player.AudioDevice.TrimFast();
                    if (currentDevice.IsEmpty()) currentDevice = "auto";

                    AppSettings.ConfigMng.Instance.AudioDevice = currentDevice;
                } else {
                    currentDevice = AppSettings.ConfigMng.Instance.AudioDevice.TrimFast();
                    _player.AudioDevice = currentDevice;
                }
               
                // Null devices are skipped. The name goes into Uid as well as Header, because
                // AudioDevice_Click matches items by Uid.
                _ = deviceList.FindAllEnumerable((device) =>
                    {
                        var menuItem = new MenuItem()
                        {
                            Header = device.Name,
                            Uid = device.Name,
                            IsChecked = currentDevice.EqualsFast(device.Name)
                        };
                        ToolTipService.SetToolTip(menuItem, device.Description);
                        menuItem.Click += AudioDevice_Click;
                        AudioDeviceMenu.Items.Add(menuItem);

                    }, device => device != null);


                
                AudioDeviceMenu.IsEnabled = true;

                
            }

           




            // restore Playlist width
            double width = AppSettings.ConfigMng.Instance.PlaylistWidth;

            //Check if panel is outside left border;
            if (width > (ActualWidth -100)) {
                // Keeps at least 100 px of the page beside the playlist, e.g. a saved width of 950
                // on a 1000 px page becomes 900 and is saved.
                width  = ActualWidth -100;
                AppSettings.ConfigMng.Instance.PlaylistWidth = width;
            }


            
            RightPanel.Width = width;
           
          

      

            // Visibility is forced to Collapsed before the toggle, so the toggle always starts
            // from the same state.
            RightPanel.Visibility = Visibility.Collapsed;
            ClickTogglePlaylist();

            try
            {
                int mode = AppSettings.ConfigMng.Instance.RepeatMode;

                // An unknown stored mode falls back to None and is saved back; any failure here
                // leaves the repeat mode as it was.
                switch (mode)
                {
                    case (int)RepeatModeKind.RepeatOne: //Repeat one
                        this.RepeatMode = RepeatModeKind.RepeatOne;
                        this.RepeatPath.Data = _playerRepeatOne;
                    break;
                    case (int)RepeatModeKind.Shuffle: // Shuffle
                        this.RepeatMode = RepeatModeKind.Shuffle;
                        this.RepeatPath.Data = _playerRepeatShuffle;
                    break;
                    case (int)RepeatModeKind.Cycle: // list Cycle
                        this.RepeatMode = RepeatModeKind.Cycle;
                        this.RepeatPath.Data = _playerRepeatAll;
                    break;
                    default:
                        this.RepeatMode = RepeatModeKind.None;
                        this.RepeatPath.Data = _playerRepeatOff;
                        AppSettings.ConfigMng.Instance.RepeatMode = (int)RepeatModeKind.None;
                    break;
                }
            } catch { }

            _lastMousePosition = new Point(0, 0);

            // Double click = fullscreen
            // One click = drag player window

            Videoview.MouseDown += HandleWindowMouseDown;

            // Hide cursor after x seconds and no movements
            _lastMouseMoveTime = DateTime.UtcNow;


            Videoview.MouseMove += OnPlayerMouseMove;

            Videoview.MouseLeave += OnPlayerMouseLeave;


            _mouseMoveTimer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromMilliseconds(200), IsEnabled = false };
            _mouseMoveTimer.Tick += OnMouseIdleTimerTick;




            _clockTimer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromSeconds(1), IsEnabled=false };
            _clockTimer.Tick += OnClockTimerTick;

            if (AppSettings.ConfigMng.Instance.IsDigitalClock)
            {
                
                // The clock is seeded with the current time before the timer starts, so it shows
                // the right time before the first one-second tick.
                DateTime now = DateTime.Now;
                DigClock.Hours = now.Hour;
                DigClock.Minutes = now.Minute;
                DigClock.Seconds = now.Second;
 
                Storyboard sb = GetStoryboardResource<Storyboard>("clock");
                // The resource storyboard is cloned so the running copy is not the shared
                // resource.
                sb = sb.Clone();
                sb.Begin(DigClock);

                _clockTimer.Start();
             
            }

            // Set Clock Position
            int index = AppSettings.ConfigMng.Instance.DigitalClockAlignment;
            // Values 0 to 3 pick a corner; any other value leaves the clock where the markup puts
            // it.
            switch (index)
            {
                case 0:
                    DigClock.HorizontalAlignment = HorizontalAlignment.Right;
                    DigClock.VerticalAlignment = VerticalAlignment.Top;
                    DigClock.Margin = new Thickness(0, 50, 50, 0);
                    break;
                case 1:
                    DigClock.HorizontalAlignment = HorizontalAlignment.Right;
                    DigClock.VerticalAlignment = VerticalAlignment.Bottom;
                    DigClock.Margin = new Thickness(0, 0, 50, 110);
                    break;
                case 2:
                    DigClock.HorizontalAlignment = HorizontalAlignment.Left;
                    DigClock.VerticalAlignment = VerticalAlignment.Top;
                    DigClock.Margin = new Thickness(50, 50, 0, 0);
                    break;
                case 3:
                    DigClock.HorizontalAlignment = HorizontalAlignment.Left;
                    DigClock.VerticalAlignment = VerticalAlignment.Bottom;
                    DigClock.Margin = new Thickness(50, 0, 0, 110);
                    break;
            }

            if(DigClock.ContextMenu != null)
            if(index >=0 && index < 4) {
                var item = (MenuItem)DigClock.ContextMenu.Items[index];
                item.IsChecked = true;
            }


            


   
            // Initialize Playlist
            RightPanel.Visibility = Visibility.Collapsed;
            ClickTogglePlaylist();

            // Enter Into Stand By Mode
            NotificationPlayerInfo.Visibility = Visibility.Visible;
            // The channel count is shown only when there is at least one channel; otherwise the
            // text is cleared and hidden.
            if(AppSettings.TotalChannels > 0) {
                TotalChannelsBlock.Text = AppSettings.TotalChannels.ToString();
                ChannelsBlock.Visibility = Visibility.Visible;
                TotalChannelsBlock.Visibility = Visibility.Visible;
            } else {
                TotalChannelsBlock.Text = string.Empty;
                ChannelsBlock.Visibility = Visibility.Collapsed;
                TotalChannelsBlock.Visibility = Visibility.Collapsed;
            }

             
 
             



            // PreviewKeyDown for fast switching channels
            LiveDataGrid.PreviewMouseDoubleClick += LiveDataGrid_PreviewMouseDoubleClick;
            VodDataGrid.PreviewMouseDoubleClick += VodDataGrid_PreviewMouseDoubleClick;
            SeriesDataGrid.PreviewMouseDoubleClick += SeriesDataGrid_PreviewMouseDoubleClick;
            FavoriteDataGrid.PreviewMouseDoubleClick +=  FavoriteDataGrid_PreviewMouseDoubleClick;

        


      
            // The same handler serves the page wheel and the video surface wheel.
            this.PreviewMouseWheel += VideoviewOnVideoMouseWheel;
            Videoview.MediaMouseWheel += VideoviewOnVideoMouseWheel;

            this.ContrastSlider.Value = AppSettings.ConfigMng.Instance.Contrast;
            this.BrightnessSlider.Value = AppSettings.ConfigMng.Instance.Brightness;
            this.SaturationSlider.Value = AppSettings.ConfigMng.Instance.Saturation;
            this.HueSlider.Value = AppSettings.ConfigMng.Instance.Hue;
            

              

            EpgTimeTableView.SelectedItem += EpgTimeTableView_OnSelectedItem;
   
            EpgTimeTableView.CancelClick += CancelTimeTable_OnClick;


  

            // One entry map per URL type, so the last entry of each kind is kept apart.
            LastEntry = new SafeDictionary<UrlTypeEnum, ISafeDictionary<int,M3UEntry>>
            {
                {UrlTypeEnum.Live , new SafeDictionary<int,M3UEntry>() },
                {UrlTypeEnum.Vod, new SafeDictionary<int,M3UEntry>() },
                {UrlTypeEnum.Series, new SafeDictionary<int,M3UEntry>() }
            };

   
            // Set Default Aspect Ratio as selected
            try { ((MenuItem)this.AspectMenu.Items[0]).IsChecked = true; } catch { }
         
            // Standby: the screen saver stays off and the main content is hidden while the player
            // page is up.
            MainWindow.DisableScreenSaver();
            MainWindow.HideContent();


            //To Set the focus in other areas of the page you must first call Focus() in VideoView_Loaded
            try { this.Focus(); } catch { }
        
            // if started with arguments
            if (_entryArgLine != null)
            {
                // Numbered as the list's other clipboard entries: OnMediaLoaded replaces it by Index.
                _entryArgLine.Index = _liveCollectionEntry.Count + 1;
                // The arguments entry is added to the live list before playing, so it has a place
                // in that list.
                _liveCollectionEntry.Add(_entryArgLine);
                PlayAsync(_entryArgLine);
            }
    
        }
        const int VolumePosInc = 5;
        private void VideoviewOnVideoMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A wheel over the playlist or any of these overlays is left to them, so they scroll
            // instead of changing volume or zoom.
            if(!RightPanel.IsMouseOver &&
               !SubDownloader.IsMouseOver &&
               !KeyboardControlInfo.IsMouseOver &&
               !EpgViewInfo.IsMouseOver &&
               !EpgTimeTableView.IsMouseOver) {

                // Only Control alone switches the wheel to zoom; Control with Shift or Alt, or no
                // modifier, still changes the volume.
                if(System.Windows.Input.Keyboard.Modifiers != ModifierKeys.Control) {

                    // One step of 5 per wheel event, so a volume of 50 becomes 55 or 45.
                    VolumePlayer = e.Delta > 0 ? VolumePlayer + VolumePosInc : VolumePlayer - VolumePosInc;

                } else {
                    if(_player.IsMediaLoaded) {
                        // Each wheel event moves the zoom by 0.010 whatever the size of Delta, and
                        // only while media is loaded, so a wheel over an idle player never changes
                        // the zoom.
                        _videoZoom = e.Delta > 0
                            ? _videoZoom += 0.010
                            : _videoZoom -= 0.010;
                        _player.VideoZoom = _videoZoom;

                        // The percent format multiplies by 100 and uses a second section for
                        // negatives, so a zoom of 0.03 reads " 3 %" and -0.02 reads "-2 %".
                        NotificationMessage = $"{_playerVideoZoom} " + $"{_videoZoom: 0 %;-0 %}";


                    }
                }
            }
        }

        #region EventHandlers

        /// <summary>
        /// The page goes into a frame over both grid rows, starting transparent and fading in on
        /// its own storyboard copy.
        /// </summary>
        public void AddPage(Page page)
        {
            Frame frame = new Frame();
            Grid.SetRowSpan(frame, 2);
            frame.Opacity = 0;
            frame.Content = page;
            Storyboard sb = _sbOpacityUp.Clone();
     
            LoadingOnTop.Visibility =Visibility.Visible;
            LoadingOnTop.Children.Add(frame);
            sb.Begin(frame);
        }

        /// <summary>
        /// Only the topmost overlay fades out; it is removed when the fade ends, while focus goes
        /// back to the player at once. Errors are swallowed.
        /// </summary>
        public void RemovePage()
        {
            try
            {
                if (LoadingOnTop.Children.Count > 0)
                {
                    UIElement topElement = LoadingOnTop.Children[LoadingOnTop.Children.Count - 1];
                    if (topElement is FrameworkElement overlay)
                    {
                        Storyboard sb = _sbOpacityDown.Clone();
                        sb.Completed += delegate
                        {
                            FinishedRemove(overlay);
                        };
                        sb.Begin(overlay);
                    }
                }
                PlayerPage.Focus();
            }
            catch
            {
                
            }
            
        }

        private void FinishedRemove(UIElement overlay)
        {
            // After removal the whole overlay layer is hidden and focus returns to the player.
            LoadingOnTop.Children.Remove(overlay);
            LoadingOnTop.Visibility = Visibility.Collapsed;
            PlayerPage.Focus();
        }

        private void FileDragDropBehavior_OnFilesDropped(object sender, FilesDroppedEventArgs e)
        {
            
            if (e.Files != null)
            {
                DropFiles(e.Files);
            }
        }

        private void DropFiles(string[] files)
        {
            // Null or empty drops are ignored.
            if (files != null && files.Length > 0)
            {
                // Each file is taken by its extension: a playlist loads in the background, a
                // subtitle is added to the playing media, media files are listed and the first
                // one plays.
                var dropContext = new DroppedFilesContext { Player = this, PlayIndex = 1 };
                files.ForEachEnumerable(dropContext.OnFileDropped);
            }
        }





       
        #endregion

        #region Track Events
        /// <summary>
        /// A click on the already checked track does nothing; the header text is the track id, and
        /// exactly the matching item is left checked.
        /// </summary>
        private void VideoTrack_Click(object sender, RoutedEventArgs e)
        {
           
            var selection = (MenuItem)sender;
            
            if (selection == null || selection.IsChecked) return;
            
            var trackId = (string)selection.Header;
         
            _ = VideoTrackMenu.Items.ForEachEnumerable(o =>
            {
                if (o is MenuItem item) item.IsChecked = (item.Header as string) == trackId;
            });
            _player.VideoTrack = trackId;
     
        }

        private void AudioTrack_Click(object sender, RoutedEventArgs e)
        {
            var selection = (MenuItem)sender;

            if (selection == null || selection.IsChecked) return;

            var trackId = (string)selection.Header;
            _ = AudioTrackMenu.Items.ForEachEnumerable(o =>
            {
                if (o is MenuItem item) item.IsChecked = (item.Header as string) == trackId;
            });
            _player.AudioTrack = trackId;
        }

        private void SubTrack_Click(object sender, RoutedEventArgs e)
        {
            var selection = (MenuItem)sender;

            if (selection == null || selection.IsChecked) return;

            var trackId = (string)selection.Header;
            _ = SubTrackMenu.Items.ForEachEnumerable(o =>
            {
                if (o is MenuItem item) item.IsChecked = (item.Header as string) == trackId;
            });
            _player.SubtitleTrack = trackId;
        }

        /// <summary>
        /// The device is saved before it is applied to the player, and items are matched by Uid,
        /// not by their header text.
        /// </summary>
        private void AudioDevice_Click(object sender, RoutedEventArgs e)
        {
            var selection = (MenuItem)sender;

            if (selection == null || selection.IsChecked) return;

            string deviceName = selection.Uid;
            _ = AudioDeviceMenu.Items.ForEachEnumerable(o =>
            {
                if (o is MenuItem item) item.IsChecked = item.Uid == deviceName;
            });
   
            AppSettings.ConfigMng.Instance.AudioDevice = deviceName;
            _player.AudioDevice = deviceName;
        }

        /// <summary>
        /// Click handlers are detached before the items are cleared; a menu is disabled only if it
        /// had items.
        /// </summary>
        private void TrackInfoClear()
        {
            int count = VideoTrackMenu.Items.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    var menuItem = VideoTrackMenu.Items[i] as MenuItem;
                    if(menuItem != null) menuItem.Click -= VideoTrack_Click;
                }
                VideoTrackMenu.Items.Clear();   
                VideoTrackMenu.IsEnabled = false;
            }

            count = AudioTrackMenu.Items.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    var menuItem = AudioTrackMenu.Items[i] as MenuItem;
                    if (menuItem != null) menuItem.Click -= AudioTrack_Click;
                }
                AudioTrackMenu.Items.Clear();
                AudioTrackMenu.IsEnabled = false;
            }
       

            count = SubTrackMenu.Items.Count;
            if (count > 0)
            {
                for(int i = 0; i < count; i++) {
                    var menuItem = SubTrackMenu.Items[i] as MenuItem;
                    if(menuItem != null) menuItem.Click -= SubTrack_Click;
                }

                SubTrackMenu.Items.Clear();
                SubTrackMenu.IsEnabled = false;
            }
        
        }
        #endregion

        private async void PlayerOnMediaFinished(object sender, EventArgs e)
        {
            // The player also reports a file it stops or drops for the next one; only a file that
            // played to its end (kept open, so still loaded) is the end of playback. Read here, on
            // the player's thread, before the next file can load; the text is hidden here too, as
            // Return frees the player before a queued UI call could run.
            var isEnd = _player.IsMediaLoaded;
            _player.HideText();
            await Task.Run(() =>
            {
                // Note MediaFinished happens before MediaUnloaded. Is also not in GUI Thread
                belreren.Helpers.DispatcherHelper.CheckBeginInvokeOnUI(() => {

                    PositionPlayer = 0;
                    IsBuffering = false;

                    if (isEnd) HandlePlaybackFinished(sender, null);

                });
            })
            .ConfigureAwait(false);
        }

        /// <summary>
        /// Whatever the error, playback is stopped on the UI thread.
        /// </summary>
        private async void PlayerOnMediaError(object sender, MpvErrorEventArgs e)
        {
            await Task.Run(() =>
            {

                System.Net.WebException webException = e.ErrorException as System.Net.WebException;
                if (webException != null && webException.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    belreren.Helpers.DispatcherHelper.CheckBeginInvokeOnUI(() => StopButton_Click(null, new RoutedEventArgs()));


                }
                else
                {

                    belreren.Helpers.DispatcherHelper.CheckBeginInvokeOnUI(() => StopButton_Click(null, new RoutedEventArgs()));
                }

                
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// The handler runs off the UI thread; all work is queued to the UI thread, where crop and
        /// zoom are fitted to the page size first.
        /// </summary>
        private async void PlayerOnMediaLoaded(object sender, EventArgs e)
        {
            
            await Task.Run(() =>
            {
                
                  belreren.Helpers.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {

                        try {
                            _player.ReviewCropAndZoom(PlayerPage.ActualWidth, PlayerPage.ActualHeight);
                        } catch {}
                        IsBuffering = false;

                        // Restore Colors
                        ContrastSlider.Value = AppSettings.ConfigMng.Instance.Contrast;
                        BrightnessSlider.Value = AppSettings.ConfigMng.Instance.Brightness;
                        SaturationSlider.Value = AppSettings.ConfigMng.Instance.Saturation;
                        HueSlider.Value = AppSettings.ConfigMng.Instance.Hue;

                        OnMediaLoaded();
                    }) ;
            }).ConfigureAwait(false);
            
        }

        #region Player Position Eval

        /// <summary>
        /// IsBuffering is only cleared when it was set, so steady playback raises no repeated
        /// change for it.
        /// </summary>
        private void PositionUpdateOnTick(object sender, EventArgs e)
        {
            belreren.Helpers.DispatcherHelper.InvokeOnUI(delegate
            {
                if (_player.IsPausedForCache)
                {
                    IsBuffering = true;
                }
                else if(IsBuffering)
                {
                    IsBuffering = false;
                }

                DurationPlayer = _player.Duration;
                PositionPlayer = _player.Position;

                DurationTime = FormatTimeHelper.ConvertSecToTime(this.DurationPlayer);
                PositionTime = FormatTimeHelper.ConvertSecToTime(this.PositionPlayer);
            });


        }


        #endregion

    }
}
