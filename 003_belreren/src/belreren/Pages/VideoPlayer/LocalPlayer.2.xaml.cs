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
using belreren.GlobalSearch;
using belreren.EPGPopup;
using PlayerBuffers = belreren.M3U.PlayerBuffers;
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

            _positionUpdate = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromMilliseconds(500), IsEnabled = false };
            _positionUpdate.Tick += new EventHandler(PositionUpdateOnTick);

            _recTimer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromSeconds(2), IsEnabled = false };
            _recTimer.Tick += new EventHandler(OnRecTimerOnTick);

            _streamInfoTimer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromSeconds(1), IsEnabled = false };
            _streamInfoTimer.Tick += new EventHandler(StreamInfoTimerOnTick);

            MaxVolume = AppSettings.ConfigMng.Instance.MaxVolume;

            if (MaxVolume <= 0)
            {
                MaxVolume = 130;
                AppSettings.ConfigMng.Instance.MaxVolume = MaxVolume;
            }

            VolumePlayer = AppSettings.ConfigMng.Instance.Volume;

            if(VolumePlayer> _maxVolume) {
                AppSettings.ConfigMng.Instance.Volume = _maxVolume;
                VolumePlayer = _maxVolume;
            }
     
            _logoWidth = AppSettings.Main.Width;
            _logoHeight = AppSettings.Main.Height;
     
            var mpv = new MpvPlayer
            {
                MaxVolume = _maxVolume, 
                Volume = _volumePlayer, 
                AutoPlay = true, 
                KeepOpen = KeepOpen.Yes, 
                Width = (int)_logoWidth,
                Height = (int)_logoHeight
            };


            Player = mpv;
        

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

                _player.Command("set force-window", "yes", "idle");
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

            AudioDeviceMenu.IsEnabled = false;
            if (deviceList != null && deviceList.Count > 0)
            {

                string currentDevice;
   
                if(AppSettings.ConfigMng.Instance.AudioDevice.IsEmpty()) {
                    currentDevice = _player.AudioDevice.TrimFast();
                    if (currentDevice.IsEmpty()) currentDevice = "auto";

                    AppSettings.ConfigMng.Instance.AudioDevice = currentDevice;
                } else {
                    currentDevice = AppSettings.ConfigMng.Instance.AudioDevice.TrimFast();
                    _player.AudioDevice = currentDevice;
                }
               
                _ = deviceList.FindAllEnumerable((d) =>
                    {
                        var menuItem = new MenuItem()
                        {
                            Header = d.Name,
                            Uid = d.Name,
                            IsChecked = currentDevice.EqualsFast(d.Name)
                        };
                        ToolTipService.SetToolTip(menuItem, d.Description);
                        AudioDeviceMenu.Items.Add(menuItem);

                    }, device => device != null);


                
                AudioDeviceMenu.IsEnabled = true;

                
            }

           




            // restore Playlist width
            double width = AppSettings.ConfigMng.Instance.PlaylistWidth;

            //Check if panel is outside left border;
            if (width > (ActualWidth -100)) {
                width  = ActualWidth -100;
                AppSettings.ConfigMng.Instance.PlaylistWidth = width;
            }


            
            RightPanel.Width = width;
           
          

      

            RightPanel.Visibility = Visibility.Collapsed;
            ClickTogglePlaylist();

            try
            {
                int mode = AppSettings.ConfigMng.Instance.RepeatMode;

                switch (mode)
                {
                    case 1: //Repeat one
                        this.RepeatMode = RepeatModeKind.RepeatOne;
                        this.RepeatPath.Data = _playerRepeatOne;
                    break;
                    case 2: // Shuffle
                        this.RepeatMode = RepeatModeKind.Shuffle;
                        this.RepeatPath.Data = _playerRepeatShuffle;
                    break;
                    case 3: // list Cycle
                        this.RepeatMode = RepeatModeKind.Cycle;
                        this.RepeatPath.Data = _playerRepeatAll;
                    break;
                    default:
                        this.RepeatMode = RepeatModeKind.None;
                        this.RepeatPath.Data = _playerRepeatOff;
                        AppSettings.ConfigMng.Instance.RepeatMode = 0;
                    break;
                }
            } catch { }

            _lastMousePosition = new Point(0, 0);

            // Double click = fullscreen
            // One click = drag player window

            Videoview.MouseDown += (o, args) => {
                try {
                    if (args.ChangedButton == MouseButton.Left)
                    {
                        if (args.ClickCount == 2)
                        {
                            belreren.Helpers.DispatcherHelper.CheckInvokeOnUI(delegate
                            {
                        
                                ToggleFullscreen();
                            
                            });

                        } else {
                            if (TogglePlaylist && AppSettings.ConfigMng.Instance.AutohidePlaylist)
                                belreren.Helpers.DispatcherHelper.CheckBeginInvokeOnUI(ToggleVisibilityOnPlay);


                            if (_screenState != ScreenState.Fullscreen)
                            {
                                _lastMousePosition = args.GetPosition(this);

                                libthemes.Shells.SysCommands.WindowDragMove(AppSettings.Main.HWnd); 
                           

                            }

                        }
                    }

                 }
            catch { }
            };

         
            

            // Hide cursor after x seconds and no movements
            _lastMouseMoveTime = DateTime.UtcNow;


            Videoview.MouseMove += (o, args) =>
            {
                try
                {
                    
                    var point = args.GetPosition(this);
                    if (!point.X.AboutEquals(_lastMousePosition.X) || !point.Y.AboutEquals(_lastMousePosition.Y))
                    {
                    
                        _lastMouseMoveTime = DateTime.UtcNow;
                    }

                    _lastMousePosition = point;

                    if (!_mouseMoveTimer.IsEnabled) _mouseMoveTimer.Start();

                
                }
                catch
                {

                }

            };

            Videoview.MouseLeave += (o, args) =>
            {
                
                try
                {
                    _lastMouseMoveTime = DateTime.UtcNow.Subtract(TimeSpan.FromSeconds(10));

                } catch {}

                _mouseMoveTimer.Start();
            };


            _mouseMoveTimer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromMilliseconds(200), IsEnabled = false };
            _mouseMoveTimer.Tick += (o, ev) =>
            {
                try
                {
                    
                    TimeSpan span = DateTime.UtcNow.Subtract(_lastMouseMoveTime);
                    if (span.TotalMilliseconds >= 2000 && 
                        !RightPanel.IsMouseOver && 
                        !BottomBar.IsMouseOver && 
                        !TopBar.IsMouseOver && 
                        !LocalPlayerMenu.IsOpen &&
                        !BorderShowList.IsMouseOver)
                    {
                     

                        if (!BottomBar.Opacity.AboutEquals(0))
                        {
                            Storyboard sb = _sbOpacityDown.Clone();
                            sb.Completed += delegate
                            {
                                BorderShowList.Visibility = Visibility.Collapsed;;
                                this.Cursor = Cursors.None;
                                Videoview.HideCursor();
                            };
                            sb.Begin(TopBar);
                            sb.Begin(BottomBar);
                            sb.Begin(BorderShowList);
                            double margin = -40;
                            ThicknessAnimation animation = new ThicknessAnimation(new Thickness(0,0,margin,0),_thicknessDuration);
                            BorderShowList.BeginAnimation(FrameworkElement.MarginProperty, animation);
                            _mouseMoveTimer.Stop();
                        }
                        else
                        {
                            Videoview.HideCursor();
                            this.Cursor = Cursors.None;
                            _mouseMoveTimer.Stop();
                        }
                    }
                    else if (!BottomBar.Opacity.AboutEquals(1))
                    {

                    
                        this.Cursor = Cursors.Arrow;
                        Videoview.ShowCursor();
                    
                        Storyboard sb = _sbOpacityUp.Clone();
                        sb.Begin(TopBar);
                        sb.Begin(BottomBar);
                        if (RightPanel.Visibility != Visibility.Visible)
                        {
                            
                            Storyboard sbr = _sbOpacityUpRightArrow.Clone();

                            BorderShowList.Visibility = Visibility.Visible;
                            sbr.Begin(BorderShowList);
                            ThicknessAnimation animation = new ThicknessAnimation(new Thickness(0), _thicknessDuration);

                            BorderShowList.BeginAnimation(FrameworkElement.MarginProperty, animation);
                        }

                    }
                }
                catch
                {
                }
            };




            _clockTtimer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromSeconds(1), IsEnabled=false };
            _clockTtimer.Tick += (o, ev) =>
            {
                DateTime now = DateTime.Now;
                DigClock.Hours = now.Hour;
                DigClock.Minutes = now.Minute;
                DigClock.Seconds = now.Second;
            };

            if (AppSettings.ConfigMng.Instance.IsDigitalClock)
            {
                
                DateTime now = DateTime.Now;
                DigClock.Hours = now.Hour;
                DigClock.Minutes = now.Minute;
                DigClock.Seconds = now.Second;
 
                Storyboard sb = base.GetStoryboardResource<Storyboard>("clock");
                sb = sb.Clone();
                sb.Begin(DigClock);

                _clockTtimer.Start();
             
            }

            // Set Clock Position
            int index = AppSettings.ConfigMng.Instance.DigitalClockAlignment;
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
            LiveDataGrid.PreviewMouseDoubleClick += (LiveDataGrid_PreviewMouseDoubleClick);
            VodDataGrid.PreviewMouseDoubleClick += (VodDataGrid_PreviewMouseDoubleClick);
            SeriesDataGrid.PreviewMouseDoubleClick += (SeriesDataGrid_PreviewMouseDoubleClick);
            FavoriteDataGrid.PreviewMouseDoubleClick +=  (FavoriteDataGrid_PreviewMouseDoubleClick);

        
            LiveDataGrid.PreviewKeyDown += (PlayerPage_PreviewKeyDown);
            VodDataGrid.PreviewKeyDown += (PlayerPage_PreviewKeyDown);
            SeriesDataGrid.PreviewKeyDown += (PlayerPage_PreviewKeyDown);
            FavoriteDataGrid.PreviewKeyDown += (PlayerPage_PreviewKeyDown);
            Videoview.MediaPreviewKeyDown += (PlayerPage_PreviewKeyDown);


      
            this.PreviewMouseWheel += new MouseWheelEventHandler(VideoviewOnVideoMouseWheel);
            Videoview.MediaMouseWheel += new MouseWheelEventHandler(VideoviewOnVideoMouseWheel);

            this.ContrastSlider.Value = AppSettings.ConfigMng.Instance.Contrast;
            this.BrightnessSlider.Value = AppSettings.ConfigMng.Instance.Brightness;
            this.SaturationSlider.Value = AppSettings.ConfigMng.Instance.Saturation;
            this.HueSlider.Value = AppSettings.ConfigMng.Instance.Hue;
            

              

            EpgTimeTableView.SelectedItem += EpgTimeTableView_OnSelectedItem;
   
            EpgTimeTableView.CancelClick += (CancelTimeTable_OnClick);


  

            LastEntry = new SafeDictionary<UrlTypeEnum, ISafeDictionary<int,M3UEntry>>
            {
                {UrlTypeEnum.Live , new SafeDictionary<int,M3UEntry>() },
                {UrlTypeEnum.Vod, new SafeDictionary<int,M3UEntry>() },
                {UrlTypeEnum.Series, new SafeDictionary<int,M3UEntry>() }
            };

   
            // Set Default Aspect Ratio as selected
            try { ((MenuItem)this.AspectMenu.Items[0]).IsChecked = true; } catch { }
         
            MainWindow.DisableScreenSaver();
            MainWindow.HideContent();


            //To Set the focus in other areas of the page you must first call Focus() in VideoView_Loaded
            try { this.Focus(); } catch { }
        
            // if started with arguments
            if (_entryArgLine != null)
            {
                _liveCollectionEntry.Add(_entryArgLine);
                PlayAsync(_entryArgLine);
            }
    
        }
        const int VolumePosInc = 5;
        private void VideoviewOnVideoMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if(!RightPanel.IsMouseOver &&
               !SubDownloader.IsMouseOver &&
               !KeyboardControlInfo.IsMouseOver &&
               !EpgViewInfo.IsMouseOver &&
               !EpgTimeTableView.IsMouseOver) {

                if(System.Windows.Input.Keyboard.Modifiers != ModifierKeys.Control) {

                    VolumePlayer = e.Delta > 0 ? VolumePlayer + VolumePosInc : VolumePlayer - VolumePosInc;

                } else {
                    if(_player.IsMediaLoaded && _player.IsMediaLoaded) {
                        _videoZoom = e.Delta > 0
                            ? _videoZoom += 0.010
                            : _videoZoom -= 0.010;
                        _player.VideoZoom = _videoZoom;

                        NotificationMessage = $"{_playerVideoZoom} " + $"{_videoZoom: 0 %;-0 %}";


                    }
                }
            }
        }

        #region EventHandlers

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

        public void RemovePage()
        {
            try
            {
                if (LoadingOnTop.Children.Count > 0)
                {
                    UIElement ue = LoadingOnTop.Children[LoadingOnTop.Children.Count - 1];
                    if (ue is FrameworkElement fe)
                    {
                        Storyboard sb = _sbOpacityDown.Clone();
                        sb.Completed += delegate
                        {
                            FinishedRemove(fe);
                        };
                        sb.Begin(fe);
                    }
                }
                PlayerPage.Focus();
            }
            catch
            {
                
            }
            
        }

        private void FinishedRemove(UIElement ue)
        {
            LoadingOnTop.Children.Remove(ue);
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



       
        #endregion

        #region Track Events
        private void VideoTrack_Click(object sender, RoutedEventArgs e)
        {
           
            var selection = (MenuItem)sender;
            
            if (selection == null || selection.IsChecked) return;
            
            var index = (string)selection.Header;
         
            _ = VideoTrackMenu.Items.ForEachEnumerable(o =>
            {
                if (o is MenuItem item) item.IsChecked = (item.Header as string) == index;
            });
            _player.VideoTrack = index;
     
        }

        private void AudioTrack_Click(object sender, RoutedEventArgs e)
        {
            var selection = (MenuItem)sender;

            if (selection == null || selection.IsChecked) return;

            var index = (string)selection.Header;
            _ = AudioTrackMenu.Items.ForEachEnumerable(o =>
            {
                if (o is MenuItem item) item.IsChecked = (item.Header as string) == index;
            });
            _player.AudioTrack = index;
        }

        private void SubTrack_Click(object sender, RoutedEventArgs e)
        {
            var selection = (MenuItem)sender;

            if (selection == null || selection.IsChecked) return;

            var index = (string)selection.Header;
            _ = SubTrackMenu.Items.ForEachEnumerable(o =>
            {
                if (o is MenuItem item) item.IsChecked = (item.Header as string) == index;
            });
            _player.SubtitleTrack = index;
        }

        private void AudioDevice_Click(object sender, RoutedEventArgs e)
        {
            var selection = (MenuItem)sender;

            if (selection == null || selection.IsChecked) return;

            string index = selection.Uid;
            _ = AudioDeviceMenu.Items.ForEachEnumerable(o =>
            {
                if (o is MenuItem item) item.IsChecked = item.Uid == index;
            });
   
            AppSettings.ConfigMng.Instance.AudioDevice = index;
            _player.AudioDevice = index;
        }

        private void TrackInfoClear()
        {
            int count = VideoTrackMenu.Items.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    var mn = VideoTrackMenu.Items[i] as MenuItem;
                    if(mn != null) mn.Click -= VideoTrack_Click;
                }
                VideoTrackMenu.Items.Clear();   
                VideoTrackMenu.IsEnabled = false;
            }

            count = AudioTrackMenu.Items.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    var mn = AudioTrackMenu.Items[i] as MenuItem;
                    if (mn != null) mn.Click -= AudioTrack_Click;
                }
                AudioTrackMenu.Items.Clear();
                AudioTrackMenu.IsEnabled = false;
            }
       

            count = SubTrackMenu.Items.Count;
            if (count > 0)
            {
                for(int i = 0; i < count; i++) {
                    var mn = SubTrackMenu.Items[i] as MenuItem;
                    if(mn != null) mn.Click -= SubTrack_Click;
                }

                SubTrackMenu.Items.Clear();
                SubTrackMenu.IsEnabled = false;
            }
        
        }
        #endregion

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

        private async void PlayerOnMediaError(object sender, MpvErrorEventArgs e)
        {
            _ = await Task.Run(() =>
            {

                System.Net.WebException v_e = e.ErrorException as System.Net.WebException;
                if (v_e != null && v_e.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    return belreren.Helpers.DispatcherHelper.CheckBeginInvokeOnUI(() => StopAsync(true));


                }
                else
                {

                    return belreren.Helpers.DispatcherHelper.CheckBeginInvokeOnUI(() => StopAsync(true));
                }

                
            }).ConfigureAwait(false);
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

        #region Player Position Eval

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
