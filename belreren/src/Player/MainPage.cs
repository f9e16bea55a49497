namespace Player
{
    using libmpv;
    using libmpv.Extensions;
    using libmpv.Host;
    using libmpv.Player;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Media3D;
    using System.Windows.Shapes;
    using belreren.Helpers;
    using belreren.M3U;
    using belreren.M3U.Models;
    using belreren.M3U.Xtream.Entities;
    using belreren.ViewModels;

    public sealed partial class MainPage : Page, INotifyPropertyChanged, IComponentConnector
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.mainPage = (MainPage)target;
                    this.mainPage.PreviewKeyDown += new KeyEventHandler(this.OnPreviewKeyDown);
                    this.mainPage.SizeChanged += new SizeChangedEventHandler(this.OnSizeChanged);
                    return;
                case 2:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnScaleClick);
                    return;
                case 3:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnScaleClick);
                    return;
                case 4:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnScaleClick);
                    return;
                case 5:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnScaleClick);
                    return;
                case 6:
                    this.rootGrid = (Grid)target;
                    return;
                case 7:
                    this.videoView = (VideoView)target;
                    ((FrameworkElement)this.videoView).Loaded += new RoutedEventHandler(this.OnVideoViewLoaded);
                    return;
                case 8:
                    this.playerContextMenu = (ContextMenu)target;
                    return;
                case 9:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnPlayItemClick);
                    return;
                case 10:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnOpenFileClick);
                    return;
                case 11:
                    this.repeatMenuItem = (MenuItem)target;
                    this.repeatMenuItem.Click += new RoutedEventHandler(this.OnRepeatClick);
                    return;
                case 12:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnPlayPauseClick);
                    return;
                case 13:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnStopClick);
                    return;
                case 14:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnFullScreenClick);
                    return;
                case 15:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnScreenshotClick);
                    return;
                case 16:
                    this.speedMenuItem = (MenuItem)target;
                    return;
                case 17:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnSpeedClick);
                    return;
                case 18:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnSpeedClick);
                    return;
                case 19:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnSpeedClick);
                    return;
                case 20:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnSpeedClick);
                    return;
                case 21:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnSpeedClick);
                    return;
                case 22:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnSpeedClick);
                    return;
                case 23:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnSpeedClick);
                    return;
                case 24:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnSpeedClick);
                    return;
                case 25:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnSpeedClick);
                    return;
                case 26:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnSpeedClick);
                    return;
                case 27:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnSpeedResetClick);
                    return;
                case 28:
                    this.mediaInfoMenuItem = (MenuItem)target;
                    return;
                case 29:
                    this.topMostMenuItem = (MenuItem)target;
                    this.topMostMenuItem.Click += new RoutedEventHandler(this.OnTopMostClick);
                    return;
                case 30:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnSettingsClick);
                    return;
                case 31:
                    this.audioTracksMenuItem = (MenuItem)target;
                    return;
                case 32:
                    this.tracksMenuItem = (MenuItem)target;
                    return;
                case 33:
                    this.videoTracksMenuItem = (MenuItem)target;
                    return;
                case 34:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnAddSubtitleClick);
                    return;
                case 35:
                    this.subtitleTracksMenuItem = (MenuItem)target;
                    return;
                case 36:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnEqualizerClick);
                    return;
                case 37:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnAboutClick);
                    return;
                case 38:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnExitClick);
                    return;
                case 39:
                    this.reloadMenuItem = (MenuItem)target;
                    this.reloadMenuItem.Click += new RoutedEventHandler(this.OnReloadClick);
                    return;
                case 40:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnNextClick);
                    return;
                case 41:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnCloseMediaClick);
                    return;
                case 42:
                    this.contentGrid = (Grid)target;
                    return;
                case 43:
                    this.topBarGrid = (Grid)target;
                    return;
                case 44:
                    this.titleBarGrid = (Grid)target;
                    this.titleBarGrid.MouseLeftButtonDown += new MouseButtonEventHandler(this.OnTitleBarMouseDown);
                    return;
                case 45:
                    this.logoImage = (Image)target;
                    return;
                case 46:
                    this.titleTextBlock = (TextBlock)target;
                    return;
                case 47:
                    this.menuButton = (Button)target;
                    this.menuButton.Click += new RoutedEventHandler(this.OnMenuButtonClick);
                    return;
                case 48:
                    this.sideToggleBorder = (Border)target;
                    this.sideToggleBorder.MouseLeftButtonDown += new MouseButtonEventHandler(this.OnSideToggleMouseDown);
                    return;
                case 49:
                    this.sideToggleIcon = (System.Windows.Shapes.Path)target;
                    return;
                case 50:
                    this.sidePanelGrid = (Grid)target;
                    return;
                case 51:
                    this.sidePanelCloseButton = (Button)target;
                    this.sidePanelCloseButton.Click += new RoutedEventHandler(this.OnSidePanelCloseClick);
                    return;
                case 52:
                    this.sidePanelTitle = (TextBlock)target;
                    return;
                case 53:
                    this.sidePanelSubtitle = (TextBlock)target;
                    return;
                case 54:
                    this.sidePanelPinButton = (Button)target;
                    this.sidePanelPinButton.Click += new RoutedEventHandler(this.OnSidePanelPinClick);
                    return;
                case 55:
                    this.sidePanelPinIcon = (System.Windows.Shapes.Path)target;
                    return;
                case 56:
                    this.liveTabItem = (TabItem)target;
                    return;
                case 57:
                    this.liveReloadButton = (Button)target;
                    this.liveReloadButton.Click += new RoutedEventHandler(this.OnReloadListClick);
                    return;
                case 58:
                    this.liveDataGrid = (DataGrid)target;
                    return;
                case 59:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnPlayItemClick);
                    return;
                case 60:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnAddFavoriteClick);
                    return;
                case 61:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnCopyUrlClick);
                    return;
                case 62:
                    this.liveTitleColumn = (DataGridTemplateColumn)target;
                    return;
                case 63:
                    this.moviesTabItem = (TabItem)target;
                    return;
                case 64:
                    this.moviesReloadButton = (Button)target;
                    this.moviesReloadButton.Click += new RoutedEventHandler(this.OnReloadListClick);
                    return;
                case 65:
                    this.moviesDataGrid = (DataGrid)target;
                    return;
                case 66:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnPlayMovieClick);
                    return;
                case 67:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnMovieInfoClick);
                    return;
                case 68:
                    this.moviesTitleColumn = (DataGridTemplateColumn)target;
                    return;
                case 69:
                    this.seriesTabItem = (TabItem)target;
                    return;
                case 70:
                    this.seriesReloadButton = (Button)target;
                    this.seriesReloadButton.Click += new RoutedEventHandler(this.OnReloadListClick);
                    return;
                case 71:
                    this.seriesDataGrid = (DataGrid)target;
                    return;
                case 72:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnPlaySeriesClick);
                    return;
                case 73:
                    ((MenuItem)target).Click += new RoutedEventHandler(this.OnSeriesInfoClick);
                    return;
                case 74:
                    this.seriesTitleColumn = (DataGridTemplateColumn)target;
                    return;
                case 75:
                    this.listLoadingIndicator = (belreren.Controls.Loaders.LoadingIndicator)target;
                    return;
                case 76:
                    this.statusTextBlock = (TextBlock)target;
                    return;
                case 77:
                    this.controlsGrid = (Grid)target;
                    return;
                case 78:
                    this.positionSlider = (Slider)target;
                    this.positionSlider.PreviewMouseDown += new MouseButtonEventHandler(this.OnPositionSliderMouseDown);
                    this.positionSlider.PreviewMouseUp += new MouseButtonEventHandler(this.OnPositionSliderMouseUp);
                    return;
                case 79:
                    this.volumeSlider = (Slider)target;
                    return;
                case 80:
                    this.previousButton = (Button)target;
                    this.previousButton.Click += new RoutedEventHandler(this.OnPreviousClick);
                    return;
                case 81:
                    this.buttonsPanel = (StackPanel)target;
                    return;
                case 82:
                    this.rewindButton = (Button)target;
                    this.rewindButton.Click += new RoutedEventHandler(this.OnRewindClick);
                    return;
                case 83:
                    this.playPauseButton = (Button)target;
                    this.playPauseButton.Click += new RoutedEventHandler(this.OnPlayPauseClick);
                    return;
                case 84:
                    this.forwardButton = (Button)target;
                    this.forwardButton.Click += new RoutedEventHandler(this.OnForwardClick);
                    return;
                case 85:
                    this.stopButton = (Button)target;
                    this.stopButton.Click += new RoutedEventHandler(this.OnStopClick);
                    return;
                case 86:
                    this.muteButton = (Button)target;
                    this.muteButton.Click += new RoutedEventHandler(this.OnMuteClick);
                    return;
                case 87:
                    this.muteIcon = (System.Windows.Shapes.Path)target;
                    return;
                case 88:
                    this.loopButton = (Button)target;
                    this.loopButton.Click += new RoutedEventHandler(this.OnLoopClick);
                    return;
                case 89:
                    this.loopIcon = (System.Windows.Shapes.Path)target;
                    return;
                case 90:
                    this.videoSettingsButton = (Button)target;
                    this.videoSettingsButton.Click += new RoutedEventHandler(this.OnVideoSettingsClick);
                    return;
                case 91:
                    this.videoSettingsPopup = (Popup)target;
                    return;
                case 92:
                    this.brightnessSlider = (Slider)target;
                    this.brightnessSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(this.OnBrightnessChanged);
                    return;
                case 93:
                    ((Button)target).Click += new RoutedEventHandler(this.OnBrightnessResetClick);
                    return;
                case 94:
                    this.contrastSlider = (Slider)target;
                    this.contrastSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(this.OnContrastChanged);
                    return;
                case 95:
                    ((Button)target).Click += new RoutedEventHandler(this.OnContrastResetClick);
                    return;
                case 96:
                    this.saturationSlider = (Slider)target;
                    this.saturationSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(this.OnSaturationChanged);
                    return;
                case 97:
                    ((Button)target).Click += new RoutedEventHandler(this.OnSaturationResetClick);
                    return;
                case 98:
                    this.gammaSlider = (Slider)target;
                    this.gammaSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(this.OnGammaChanged);
                    return;
                case 99:
                    ((Button)target).Click += new RoutedEventHandler(this.OnGammaResetClick);
                    return;
                case 100:
                    this.playlistButton = (Button)target;
                    this.playlistButton.Click += new RoutedEventHandler(this.OnPlaylistClick);
                    return;
                case 101:
                    this.fullScreenButton = (Button)target;
                    this.fullScreenButton.Click += new RoutedEventHandler(this.OnFullScreenClick);
                    return;
                case 102:
                    this.videoArea = (Grid)target;
                    this.videoArea.MouseLeftButtonDown += new MouseButtonEventHandler(this.OnVideoAreaMouseDown);
                    this.videoArea.MouseLeftButtonUp += new MouseButtonEventHandler(this.OnVideoAreaMouseUp);
                    this.videoArea.MouseMove += new MouseEventHandler(this.OnVideoAreaMouseMove);
                    return;
                case 103:
                    this.clockDisplay = (ClockDisplay)target;
                    return;
                case 104:
                    this.overlayPanel = (OverlayPanel)target;
                    return;
                case 105:
                    this.playlistPanel = (PlaylistPanel)target;
                    return;
                case 106:
                    this.searchBox = (SearchBox)target;
                    return;
                case 107:
                    this.timeLine = (TimeLine)target;
                    return;
                case 108:
                    this.settingsView = (SettingsView)target;
                    return;
                case 109:
                    this.progressBar = (global::ProgressBar)target;
                    return;
                case 110:
                    this.loadingIndicator = (belreren.Controls.Loaders.LoadingIndicator)target;
                    return;
                default:
                    this.contentLoaded = true;
                    return;
            }
        }

        /// <summary>
        /// Método para filtrar por título
        /// </summary>
        private bool FilterLiveEntry(object item) => ((M3UEntry)item).Title.FastIndexOfStringInsensitive(this.filterText) != -1;

        /// <summary>
        /// Método para filtrar por título
        /// </summary>
        private bool FilterMovieEntry(object item) => ((M3UEntry)item).Title.FastIndexOfStringInsensitive(this.filterText) != -1;

        /// <summary>
        /// Método para filtrar por título
        /// </summary>
        private bool FilterSeriesEntry(object item) => ((M3UEntry)item).Title.FastIndexOfStringInsensitive(this.filterText) != -1;

        /// <summary>
        /// Configura la animación del panel superpuesto.
        /// </summary>
        private void UpdateOverlay()
        {
            if (this.overlayText.IsNullOrEmpty())
                this.overlayPanel.Opacity = 0;
            else
            {
                if (this.IsCompactOverlay())
                    this.GetStoryboard(StringTable.Get(1906350481)).Begin(this.overlayPanel);
                else
                {
                    this.GetStoryboard(StringTable.Get(1906348140)).Begin(this.overlayPanel);
                }
                this.OnPropertyChanged(StringTable.Get(1906347925));
            }
        }

        /// <summary>
        /// Guarda una copia de la lista y habilita su botón
        /// </summary>
        private void SnapshotLiveEntries()
        {
            this.liveSnapshot = this.liveEntries.Count > 0 ? new List<M3UEntry>(this.liveEntries) : new List<M3UEntry>();
            this.liveReloadButton.IsEnabled = true;
        }

        /// <summary>
        /// Guarda una copia de la lista y habilita su botón
        /// </summary>
        private void SnapshotMovieEntries()
        {
            this.movieSnapshot = this.movieEntries.Count > 0 ? new List<M3UEntry>(this.movieEntries) : new List<M3UEntry>();
            this.moviesReloadButton.IsEnabled = true;
        }

        /// <summary>
        /// Guarda una copia de la lista y habilita su botón
        /// </summary>
        private void SnapshotSeriesEntries()
        {
            this.seriesSnapshot = this.seriesEntries.Count > 0 ? new List<M3UEntry>(this.seriesEntries) : new List<M3UEntry>();
            this.seriesReloadButton.IsEnabled = true;
        }

        /// <summary>
        /// Método para abrir el menú contextual
        /// </summary>
        private void OpenContextMenu() => this.playerContextMenu.IsOpen = true;

        /// <summary>
        /// Fuerza el ocultamiento de los controles en la siguiente comprobación.
        /// </summary>
        private void OnHideControlsRequested(object sender, EventArgs e) => this.lastMouseMove = DateTime.UtcNow.Subtract(TimeSpan.FromSeconds(10.0));

        /// <summary>
        /// Muestra u oculta los controles según la actividad del cursor
        /// </summary>
        private void OnControlsTimerTick(object sender, EventArgs e)
        {
            TimeSpan timeSpan = DateTime.UtcNow.Subtract(this.lastMouseMove);
            if (timeSpan.TotalMilliseconds >= 3000.0 && !this.sidePanelGrid.IsMouseOver && !this.controlsGrid.IsMouseOver && !this.topBarGrid.IsMouseOver && !this.playerContextMenu.IsOpen && !this.sideToggleBorder.IsMouseOver)
            {
                if (this.controlsGrid.Opacity == 0.0)
                    return;
                Storyboard storyboard = this.GetStoryboard(StringTable.Get(1906369536)).Clone();
                storyboard.Completed += this.OnHideControlsCompleted;
                storyboard.Begin(this.topBarGrid);
                storyboard.Begin(this.controlsGrid);
                storyboard.Begin(this.sideToggleBorder);
                ThicknessAnimation thicknessAnimation = new ThicknessAnimation(new Thickness(0.0, 0.0, -40.0, 0.0), new System.TimeSpan(0, 0, 0, 0, 300));
                this.sideToggleBorder.BeginAnimation(MarginProperty, thicknessAnimation);
            }
            else
            {
                if (this.controlsGrid.Opacity == 1.0)
                    return;
                Storyboard storyboard = this.GetStoryboard(StringTable.Get(1906369686)).Clone();
                storyboard.Begin(this.topBarGrid);
                storyboard.Begin(this.controlsGrid);
                if (this.sidePanelGrid.Visibility == Visibility.Visible)
                    return;
                Storyboard toggleStoryboard = this.GetStoryboard(StringTable.Get(1906350373)).Clone();
                this.sideToggleBorder.Visibility = Visibility.Visible;
                toggleStoryboard.Begin(this.sideToggleBorder);
                ThicknessAnimation thicknessAnimation = new ThicknessAnimation(new Thickness(0.0), new System.TimeSpan(0, 0, 0, 0, 300));
                this.sideToggleBorder.BeginAnimation(MarginProperty, thicknessAnimation);
            }
        }

        /// <summary>
        /// Evento que se ejecuta cuando se completa la animación de ocultar controles
        /// </summary>
        private void OnHideControlsCompleted(object sender, EventArgs e)
        {
            this.sideToggleBorder.Visibility = Visibility.Collapsed;
            this.videoView.HideCursor();
        }

        /// <summary>
        /// Evento que se ejecuta cada segundo para actualizar la hora del sistema
        /// </summary>
        private void OnClockTimerTick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            this.clockDisplay.Hours = now.Hour;
            this.clockDisplay.Minutes = now.Minute;
            this.clockDisplay.Seconds = now.Second;
        }

        /// <summary>
        /// Método para gestionar el arrastre de archivos
        /// </summary>
        private void OnFilesDropped(object sender, string[] e) => this.OpenFiles(e);

        private void OpenFile(string path, int index)
        {
            string extension = path.SafeExtension().FastToUpper();
            if (extension == StringTable.Get(1906348719) || extension == StringTable.Get(1906348760))
            {
                this.importCancellation = new CancellationTokenSource();
                CancelDialog cancelDialog = new CancelDialog();
                cancelDialog.CancelClick += (s, args) => this.importCancellation.Cancel();
                this.ShowDialogPage((Page)cancelDialog);
                this.liveEntries.Clear();
                Task.Run(async () =>
                {
                    await this.LoadPlaylistAsync(path, this.importCancellation.Token);
                }, this.importCancellation.Token);
                return;
            }
            if (extension == StringTable.Get(1906348756) || extension == StringTable.Get(1906348737) || extension == StringTable.Get(1906348794) || extension == StringTable.Get(1906348791))
            {
                if (this.player.IsMediaLoaded)
                {
                    this.player.RemoveSubtitle();
                    this.player.AddSubtitle(path);
                    this.NotificationMessage = StringTable.Get(1906350569) + path.SafeFileName();
                }
                return;
            }
            if (!MediaSources.StreamMarkers.AnyEnumerable<string>(s => path.FastIndexOfStringInsensitive(s) != -1))
                return;
            string fileName = path.SafeFileName();
            var logoSize = AppHost.AppSettings.Instance.LogoSize;
            UiDispatcher.Invoke((Action)(() => new M3uUrl(path, fileName, logoSize).Load(path)));
        }

        /// <summary>
        /// Actualiza las opciones de pistas disponibles en el reproductor multimedia y habilita los menús correspondientes.
        /// </summary>
        private void UpdateTrackMenus()
        {
            Dictionary<string, Dictionary<string, string>> trackList = this.player.TrackList;
            if (trackList == null || trackList.Count <= 0)
                return;
            Dictionary<string, string> videoTracks;
            if (trackList.TryGetValue(StringTable.Get(1906347967), out videoTracks) && videoTracks != null && videoTracks.Count > 1)
            {
                string videoTrack = this.player.VideoTrack;
                videoTracks.ForEachEnumerable<KeyValuePair<string, string>>(pair =>
                {
                    MenuItem menuItem = new MenuItem
                    {
                        Header = pair.Value,
                        IsChecked = videoTrack == pair.Key,
                        Tag = pair.Key
                    };
                    menuItem.Click += this.OnVideoTrackClick;
                    this.videoTracksMenuItem.Items.Add(menuItem);
                }, new CancellationToken());
                this.videoTracksMenuItem.IsEnabled = true;
            }
            Dictionary<string, string> audioTracks;
            if (trackList.TryGetValue(StringTable.Get(1906347947), out audioTracks) && audioTracks != null && audioTracks.Count > 1)
            {
                string audioTrack = this.player.AudioTrack;
                audioTracks.ForEachEnumerable<KeyValuePair<string, string>>(pair =>
                {
                    MenuItem menuItem = new MenuItem
                    {
                        Header = pair.Value,
                        IsChecked = audioTrack == pair.Key,
                        Tag = pair.Key
                    };
                    menuItem.Click += this.OnAudioTrackClick;
                    this.audioTracksMenuItem.Items.Add(menuItem);
                }, new CancellationToken());
                this.audioTracksMenuItem.IsEnabled = true;
            }
            Dictionary<string, string> subtitleTracks;
            if (!trackList.TryGetValue(StringTable.Get(1906347943), out subtitleTracks) || subtitleTracks == null || subtitleTracks.Count <= 1)
                return;
            int subtitleTrack = this.player.SubtitleTrack;
            subtitleTracks.ForEachEnumerable<KeyValuePair<string, string>>(pair =>
            {
                MenuItem menuItem = new MenuItem
                {
                    Header = pair.Value,
                    IsChecked = subtitleTrack.ToString() == pair.Key,
                    Tag = pair.Key
                };
                menuItem.Click += this.OnSubtitleTrackClick;
                this.subtitleTracksMenuItem.Items.Add(menuItem);
            }, new CancellationToken());
            this.subtitleTracksMenuItem.IsEnabled = true;
        }


        /// <summary>
        /// Método para limpiar los menús de pistas.
        /// </summary>
        private void ClearTrackMenus()
        {
            int videoCount = this.videoTracksMenuItem.Items.Count;
            if (videoCount > 0)
            {
                int index = 0;
                while (index < videoCount)
                {
                    if (this.videoTracksMenuItem.Items[index] is MenuItem item)
                        item.Click -= this.OnVideoTrackClick;
                    ++index;
                }
                this.videoTracksMenuItem.Items.Clear();
                this.videoTracksMenuItem.IsEnabled = false;
            }
            int audioCount = this.audioTracksMenuItem.Items.Count;
            if (audioCount > 0)
            {
                int index = 0;
                while (index < audioCount)
                {
                    if (this.audioTracksMenuItem.Items[index] is MenuItem item)
                        item.Click -= this.OnAudioTrackClick;
                    ++index;
                }
                this.audioTracksMenuItem.Items.Clear();
                this.audioTracksMenuItem.IsEnabled = false;
            }
            int subtitleCount = this.subtitleTracksMenuItem.Items.Count;
            if (subtitleCount <= 0)
                return;
            int subtitleIndex = 0;
            while (subtitleIndex < subtitleCount)
            {
                if (this.subtitleTracksMenuItem.Items[subtitleIndex] is MenuItem item)
                    item.Click -= this.OnSubtitleTrackClick;
                ++subtitleIndex;
            }
            this.subtitleTracksMenuItem.Items.Clear();
            this.subtitleTracksMenuItem.IsEnabled = false;
        }

        /// <summary>
        /// Detener reproducción
        /// </summary>
        private void StopPlayback()
        {
            this.titleTextBlock.Text = StringExtensions.Empty;
            this.NotificationMessage = StringTable.Get(1906347985);
            this.player.Stop();
            this.ResetPlaybackState();
        }

        /// <summary>
        /// Detener reproducción y registrarlo
        /// </summary>
        private void CloseMedia()
        {
            this.titleTextBlock.Text = StringExtensions.Empty;
            this.NotificationMessage = StringTable.Get(1906347969);
            AppHost.Log.Write(StringTable.Get(1906348008));
            this.player.Stop();
            this.ResetPlaybackState();
        }

        /// <summary>
        /// Cambiar de canal
        /// </summary>
        private void SwitchToNextChannel()
        {
            this.reloadMenuItem.IsEnabled = false;
            this.PlayChannel(this.GetNextChannel());
            this.NotificationMessage = StringTable.Get(1906347831);
        }

        /// <summary>
        /// Cambiar de canal
        /// </summary>
        private void SwitchToPreviousChannel()
        {
            this.reloadMenuItem.IsEnabled = false;
            this.PlayPreviousChannel(true);
            this.NotificationMessage = StringTable.Get(1906347865);
        }

        /// <summary>
        /// Cambiar de canal
        /// </summary>
        private void SelectNextChannel()
        {
            this.reloadMenuItem.IsEnabled = false;
            this.PlayChannel(this.GetNextChannel());
            this.NotificationMessage = StringTable.Get(1906347831);
        }

        /// <summary>
        /// Cambiar de canal
        /// </summary>
        private void SelectPreviousChannel()
        {
            this.reloadMenuItem.IsEnabled = false;
            this.PlayPreviousChannel(true);
            this.NotificationMessage = StringTable.Get(1906347865);
        }

        /// <summary>
        /// Evento que se ejecuta cuando un archivo se ha cargado en el reproductor.
        /// </summary>
        private void OnMediaLoaded()
        {
            this.mediaInfoMenuItem.IsEnabled = true;
            this.MediaLoadedVisibility = Visibility.Visible;
            if (this.pendingEpgNotification != null)
                this.EpgNotification = this.pendingEpgNotification;
            this.NotificationMessage = StringTable.Get(1906347851) + this.player.MediaTitle;
            this.reloadMenuItem.IsEnabled = true;
            AppHost.Log.Write(string.Format(StringTable.Get(1906347896), this.player.MediaTitle, this.player.CurrentUrl));
        }

        /// <summary>
        /// Evento que se ejecuta cuando cambia la posición de reproducción.
        /// </summary>
        private void OnPositionChanged()
        {
            bool isPausedForCache = this.player.IsPausedForCache;
            if (isPausedForCache)
                this.IsBuffering = true;
            else if (this.IsBuffering)
                this.IsBuffering = false;
            this.DurationPlayer = this.player.Duration;
            this.PositionPlayer = this.player.Position;
            this.DurationTime = FormatTimeHelper.ConvertSecToTime(this.DurationPlayer);
            this.PositionTime = FormatTimeHelper.ConvertSecToTime(this.PositionPlayer);
        }

        /// <summary>
        /// Muestra la información del medio cargado
        /// </summary>
        private void ShowMediaInfo()
        {
            if (this.player.IsMediaLoaded)
            {
                this.player.ShowInfo();
            }
            else
            {
                this.infoTimer.Stop();
                this.player.ShowText(StringExtensions.Empty, StringTable.Get(1906348851));
            }
        }

        private void EnablePlayToggle()
        {
            if (this.ToggleIsPlaying)
                return;
            this.ToggleIsPlaying = true;
            this.NotificationMessage = StringTable.Get(1906347707);
        }

        private void DisablePlayToggle()
        {
            if (!this.ToggleIsPlaying)
                return;
            this.ToggleIsPlaying = false;
            this.NotificationMessage = StringTable.Get(1906347683);
        }

        private void AddEpgListing(XtreamEpgListings listing)
        {
            this.EpgListItems.Add(new MagEpgItem()
            {
                name = listing.title,
                descr = listing.description,
                start_timestamp = listing.start_timestamp,
                stop_timestamp = listing.stop_timestamp,
                t_time = listing.start,
                t_time_to = listing.end
            });
        }

        /// <summary>
        /// Método que solicita restablecer la posición de reproducción
        /// </summary>
        private void OnRestorePositionRequested(object sender, EventArgs e) => UiDispatcher.Invoke(new Action(this.RestorePosition));

        /// <summary>
        /// Restablece la posición de reproducción
        /// </summary>
        private void RestorePosition() => this.player.Position = this.PositionPlayer;

        /// <summary>
        /// Registra la acción y abre la configuración
        /// </summary>
        private void OpenSettings()
        {
            AppHost.Log.Write(StringTable.Get(1906347720));
            this.OnSettingsClick(null, new RoutedEventArgs());
        }
    }
}
