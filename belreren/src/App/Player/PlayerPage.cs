/*
 * Hosts an mpv-backed media player page that connects its markup elements to fields and handlers,
 * then drives playback, playlists and on-screen controls. Connect receives each markup element by
 * id, stores the named ones and wires their events, and later methods rely on those fields being
 * set. LoadMediaFile sends a dropped or opened path down one of three routes by its upper-cased
 * extension: playlist load on a background task, subtitle swap, or logo image. A UI tick compares
 * the time since the last real mouse move with a 3000 ms limit to fade panels in and out. Track
 * menus are filled from mpv's track list after media loads and emptied with their handlers
 * detached. Stop and next/previous helpers disable the snapshot menu until OnMediaLoaded enables
 * it again.
 */
#pragma warning disable
using libmpv.Extensions;
using libmpv.Host.Types;
using libmpv.Player;
using belreren.Helpers;
using belreren.M3U.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace App.Player
{
    public sealed partial class PlayerPage : global::System.Windows.Controls.Page, global::System.ComponentModel.INotifyPropertyChanged, global::System.Windows.Markup.IComponentConnector
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        #pragma warning disable CS1591
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        #pragma warning restore CS1591
        {
            // Each connectionId stands for one element of the page markup; named elements are kept
            // in fields that the rest of the page reads, so a renamed or removed markup element
            // changes which case runs.
            switch (connectionId)
            {
                // Id 1 is the page itself, stored as FocusTarget; HideCursorAndFocus focuses it
                // later so the page's PreviewKeyDown handler keeps getting keys.
                case 1:
                    FocusTarget = (global::App.Player.PlayerPage)target;
                    FocusTarget.PreviewKeyDown += OnKeyDownAsync;
                    FocusTarget.SizeChanged += OnSizeChanged;
                    break;
                // Ids 2 to 5 are four menu items that share SetDigitalClockAlignment, so that
                // handler has to tell the items apart by its sender.
                case 2:
                    ((global::System.Windows.Controls.MenuItem)target).Click += SetDigitalClockAlignment;
                    break;
                case 3:
                    ((global::System.Windows.Controls.MenuItem)target).Click += SetDigitalClockAlignment;
                    break;
                case 4:
                    ((global::System.Windows.Controls.MenuItem)target).Click += SetDigitalClockAlignment;
                    break;
                case 5:
                    ((global::System.Windows.Controls.MenuItem)target).Click += SetDigitalClockAlignment;
                    break;
                case 6:
                    LayoutGrid = (global::System.Windows.Controls.Grid)target;
                    break;
                case 7:
                    // VideoView also routes PreviewKeyDown to OnKeyDownAsync, so key presses reach
                    // the same handler whether the page or the video host has focus.
                    VideoView = (global::libmpv.Host.VideoView)target;
                    ((global::System.Windows.FrameworkElement)VideoView).Loaded += OnVideoViewLoaded;
                    ((global::System.Windows.UIElement)VideoView).PreviewKeyDown += OnKeyDownAsync;
                    break;
                case 8:
                    PlayerMenu = (global::System.Windows.Controls.ContextMenu)target;
                    break;
                case 9:
                    ((global::System.Windows.Controls.MenuItem)target).Click += OnOpenMediaClick;
                    break;
                case 10:
                    ((global::System.Windows.Controls.MenuItem)target).Click += OnOpenUrlClick;
                    break;
                case 11:
                    OptionsMenu = (global::System.Windows.Controls.MenuItem)target;
                    OptionsMenu.Click += OnOptionsMenuClick;
                    break;
                case 12:
                    ((global::System.Windows.Controls.MenuItem)target).Click += OnPauseClick;
                    break;
                case 13:
                    ((global::System.Windows.Controls.MenuItem)target).Click += OnFullscreenClick;
                    break;
                case 14:
                    ((global::System.Windows.Controls.MenuItem)target).Click += OnSubtitleClick;
                    break;
                case 15:
                    ((global::System.Windows.Controls.MenuItem)target).Click += TakeSnapshot;
                    break;
                case 16:
                    AspectRatioMenu = (global::System.Windows.Controls.MenuItem)target;
                    break;
                // Ids 17 to 26 are ten menu items that all share SetAspectRatio; the item after
                // them steps through ratios with CycleAspectRatio.
                case 17:
                    ((global::System.Windows.Controls.MenuItem)target).Click += SetAspectRatio;
                    break;
                case 18:
                    ((global::System.Windows.Controls.MenuItem)target).Click += SetAspectRatio;
                    break;
                case 19:
                    ((global::System.Windows.Controls.MenuItem)target).Click += SetAspectRatio;
                    break;
                case 20:
                    ((global::System.Windows.Controls.MenuItem)target).Click += SetAspectRatio;
                    break;
                case 21:
                    ((global::System.Windows.Controls.MenuItem)target).Click += SetAspectRatio;
                    break;
                case 22:
                    ((global::System.Windows.Controls.MenuItem)target).Click += SetAspectRatio;
                    break;
                case 23:
                    ((global::System.Windows.Controls.MenuItem)target).Click += SetAspectRatio;
                    break;
                case 24:
                    ((global::System.Windows.Controls.MenuItem)target).Click += SetAspectRatio;
                    break;
                case 25:
                    ((global::System.Windows.Controls.MenuItem)target).Click += SetAspectRatio;
                    break;
                case 26:
                    ((global::System.Windows.Controls.MenuItem)target).Click += SetAspectRatio;
                    break;
                case 27:
                    ((global::System.Windows.Controls.MenuItem)target).Click += CycleAspectRatio;
                    break;
                case 28:
                    SubtitlesMenu = (global::System.Windows.Controls.MenuItem)target;
                    break;
                case 29:
                    // The record menu item opens the schedule panel instead of starting a
                    // recording directly; the next id is the one that stops recording.
                    RecordMenu = (global::System.Windows.Controls.MenuItem)target;
                    RecordMenu.Click += ShowSchedulePanel;
                    break;
                case 30:
                    ((global::System.Windows.Controls.MenuItem)target).Click += StopRecording;
                    break;
                case 31:
                    AudioTrackMenu = (global::System.Windows.Controls.MenuItem)target;
                    break;
                case 32:
                    MoreMenu = (global::System.Windows.Controls.MenuItem)target;
                    break;
                case 33:
                    VideoTrackMenu = (global::System.Windows.Controls.MenuItem)target;
                    break;
                case 34:
                    ((global::System.Windows.Controls.MenuItem)target).Click += OpenSubtitleFile;
                    break;
                case 35:
                    SubtitleTrackMenu = (global::System.Windows.Controls.MenuItem)target;
                    break;
                case 36:
                    ((global::System.Windows.Controls.MenuItem)target).Click += ToggleInfoOverlay;
                    break;
                case 37:
                    ((global::System.Windows.Controls.MenuItem)target).Click += OnPlaylistButtonClick;
                    break;
                case 38:
                    ((global::System.Windows.Controls.MenuItem)target).Click += ToggleDigitalClock;
                    break;
                case 39:
                    // SnapshotMenu is kept as a field because the stop, next and previous helpers
                    // disable it and OnMediaLoaded enables it again.
                    SnapshotMenu = (global::System.Windows.Controls.MenuItem)target;
                    SnapshotMenu.Click += ShowOverlayPanel;
                    break;
                case 40:
                    ((global::System.Windows.Controls.MenuItem)target).Click += OnNextClick;
                    break;
                case 41:
                    ((global::System.Windows.Controls.MenuItem)target).Click += OnReportClick;
                    break;
                case 42:
                    ContentGrid = (global::System.Windows.Controls.Grid)target;
                    break;
                case 43:
                    TopPanel = (global::System.Windows.Controls.Grid)target;
                    break;
                case 44:
                    CoverGrid = (global::System.Windows.Controls.Grid)target;
                    // A left click on the cover grid goes to OnCoverMouseDown, separate from the
                    // cover button's own Click handler below.
                    CoverGrid.MouseLeftButtonDown += OnCoverMouseDown;
                    break;
                case 45:
                    CoverImage = (global::System.Windows.Controls.Image)target;
                    break;
                case 46:
                    MediaTitleText = (global::System.Windows.Controls.TextBlock)target;
                    break;
                case 47:
                    CoverButton = (global::System.Windows.Controls.Button)target;
                    CoverButton.Click += OnCoverButtonClick;
                    break;
                case 48:
                    PlaylistBorder = (global::System.Windows.Controls.Border)target;
                    PlaylistBorder.MouseLeftButtonDown += OnPlaylistMouseDown;
                    break;
                case 49:
                    PlaylistArrow = (global::System.Windows.Shapes.Path)target;
                    break;
                case 50:
                    PlaylistGrid = (global::System.Windows.Controls.Grid)target;
                    break;
                case 51:
                    ClosePlaylistButton = (global::System.Windows.Controls.Button)target;
                    ClosePlaylistButton.Click += HidePlaylist;
                    break;
                case 52:
                    PlaylistTitleText = (global::System.Windows.Controls.TextBlock)target;
                    break;
                case 53:
                    PlaylistInfoText = (global::System.Windows.Controls.TextBlock)target;
                    break;
                case 54:
                    PlaylistActionButton = (global::System.Windows.Controls.Button)target;
                    // The playlist action button uses OnClickAsync, an async handler, unlike the
                    // other buttons in this panel.
                    PlaylistActionButton.Click += OnClickAsync;
                    break;
                case 55:
                    PlaylistActionIcon = (global::System.Windows.Shapes.Path)target;
                    break;
                case 56:
                    ChannelsTab = (global::System.Windows.Controls.TabItem)target;
                    break;
                case 57:
                    ChannelsResetButton = (global::System.Windows.Controls.Button)target;
                    // The three reset buttons for channels, movies and series share
                    // OnResetListClick; the Backup methods enable them once a backup list exists.
                    ChannelsResetButton.Click += OnResetListClick;
                    break;
                case 58:
                    ChannelList = (global::System.Windows.Controls.DataGrid)target;
                    break;
                case 59:
                    ((global::System.Windows.Controls.MenuItem)target).Click += OnOpenMediaClick;
                    break;
                case 60:
                    ((global::System.Windows.Controls.MenuItem)target).Click += OnChannelPlayClick;
                    break;
                case 61:
                    ((global::System.Windows.Controls.MenuItem)target).Click += OnChannelDetailsClick;
                    break;
                case 62:
                    ChannelColumn = (global::System.Windows.Controls.DataGridTemplateColumn)target;
                    break;
                case 63:
                    MoviesTab = (global::System.Windows.Controls.TabItem)target;
                    break;
                case 64:
                    MoviesResetButton = (global::System.Windows.Controls.Button)target;
                    MoviesResetButton.Click += OnResetListClick;
                    break;
                case 65:
                    MovieList = (global::System.Windows.Controls.DataGrid)target;
                    break;
                case 66:
                    ((global::System.Windows.Controls.MenuItem)target).Click += OnMoviePlayClick;
                    break;
                case 67:
                    ((global::System.Windows.Controls.MenuItem)target).Click += OnMovieDetailsClick;
                    break;
                case 68:
                    MovieColumn = (global::System.Windows.Controls.DataGridTemplateColumn)target;
                    break;
                case 69:
                    SeriesTab = (global::System.Windows.Controls.TabItem)target;
                    break;
                case 70:
                    SeriesResetButton = (global::System.Windows.Controls.Button)target;
                    SeriesResetButton.Click += OnResetListClick;
                    break;
                case 71:
                    SeriesList = (global::System.Windows.Controls.DataGrid)target;
                    break;
                case 72:
                    ((global::System.Windows.Controls.MenuItem)target).Click += OnSeriesPlayClick;
                    break;
                case 73:
                    ((global::System.Windows.Controls.MenuItem)target).Click += OnSeriesDetailsClick;
                    break;
                case 74:
                    SeriesColumn = (global::System.Windows.Controls.DataGridTemplateColumn)target;
                    break;
                case 75:
                    BusyIndicator = (global::libthemes.Controls.Loaders.LoadingIndicator)target;
                    break;
                case 76:
                    ScheduleText = (global::System.Windows.Controls.TextBlock)target;
                    break;
                case 77:
                    BottomPanel = (global::System.Windows.Controls.Grid)target;
                    // Clicks on the bottom panel and on the grid with id 79 go through
                    // FocusPageOnClick in the preview phase, before child controls handle them.
                    BottomPanel.PreviewMouseDown += FocusPageOnClick;
                    break;
                case 78:
                    ProgressSlider = (global::System.Windows.Controls.Slider)target;
                    // Seeking is split across mouse down and mouse up on the slider, so a drag is
                    // treated as one seek between OnSeekStarted and OnSeekCompleted.
                    ProgressSlider.PreviewMouseDown += OnSeekStarted;
                    ProgressSlider.PreviewMouseUp += OnSeekCompleted;
                    break;
                case 79:
                    ((global::System.Windows.Controls.Grid)target).PreviewMouseDown += FocusPageOnClick;
                    break;
                case 80:
                    VolumeSlider = (global::System.Windows.Controls.Slider)target;
                    break;
                case 81:
                    StopButton = (global::System.Windows.Controls.Button)target;
                    StopButton.Click += OnStopClick;
                    break;
                case 82:
                    ControlsPanel = (global::System.Windows.Controls.StackPanel)target;
                    break;
                case 83:
                    PlayButton = (global::System.Windows.Controls.Button)target;
                    PlayButton.Click += OnPlayClick;
                    break;
                case 84:
                    PauseButton = (global::System.Windows.Controls.Button)target;
                    PauseButton.Click += OnPauseClick;
                    break;
                case 85:
                    MuteButton = (global::System.Windows.Controls.Button)target;
                    MuteButton.Click += OnMuteClick;
                    break;
                case 86:
                    FullscreenButton = (global::System.Windows.Controls.Button)target;
                    FullscreenButton.Click += OnFullscreenClick;
                    break;
                case 87:
                    PreviousButton = (global::System.Windows.Controls.Button)target;
                    // PreviousButton is wired to CycleRepeatMode, NextButton to ToggleRecording
                    // and PlaylistButton to ToggleSettingsPopup; the handler names, not the field
                    // names, say what a click does.
                    PreviousButton.Click += CycleRepeatMode;
                    break;
                case 88:
                    RepeatIcon = (global::System.Windows.Shapes.Path)target;
                    break;
                case 89:
                    NextButton = (global::System.Windows.Controls.Button)target;
                    NextButton.Click += ToggleRecording;
                    break;
                case 90:
                    RecordIcon = (global::System.Windows.Shapes.Path)target;
                    break;
                case 91:
                    PlaylistButton = (global::System.Windows.Controls.Button)target;
                    PlaylistButton.Click += ToggleSettingsPopup;
                    break;
                case 92:
                    SettingsPopup = (global::System.Windows.Controls.Primitives.Popup)target;
                    break;
                case 93:
                    ContrastSlider = (global::System.Windows.Controls.Slider)target;
                    // Each picture slider (contrast, brightness, saturation, hue) pushes changes
                    // on ValueChanged and has a paired button with its own Reset handler.
                    ContrastSlider.ValueChanged += OnContrastChanged;
                    break;
                case 94:
                    ((global::System.Windows.Controls.Button)target).Click += ResetContrast;
                    break;
                case 95:
                    BrightnessSlider = (global::System.Windows.Controls.Slider)target;
                    BrightnessSlider.ValueChanged += OnBrightnessChanged;
                    break;
                case 96:
                    ((global::System.Windows.Controls.Button)target).Click += ResetBrightness;
                    break;
                case 97:
                    SaturationSlider = (global::System.Windows.Controls.Slider)target;
                    SaturationSlider.ValueChanged += OnSaturationChanged;
                    break;
                case 98:
                    ((global::System.Windows.Controls.Button)target).Click += ResetSaturation;
                    break;
                case 99:
                    HueSlider = (global::System.Windows.Controls.Slider)target;
                    HueSlider.ValueChanged += OnHueChanged;
                    break;
                case 100:
                    ((global::System.Windows.Controls.Button)target).Click += ResetHue;
                    break;
                case 101:
                    SettingsButton = (global::System.Windows.Controls.Button)target;
                    SettingsButton.Click += OnSettingsClick;
                    break;
                case 102:
                    SubtitleButton = (global::System.Windows.Controls.Button)target;
                    SubtitleButton.Click += OnSubtitleClick;
                    break;
                case 103:
                    MouseGrid = (global::System.Windows.Controls.Grid)target;
                    // MouseGrid takes left button down, left button up and mouse move, the three
                    // events a click or drag on the video area produces.
                    MouseGrid.MouseLeftButtonDown += OnGridMouseDown;
                    MouseGrid.MouseLeftButtonUp += OnGridMouseUp;
                    MouseGrid.MouseMove += OnGridMouseMove;
                    break;
                case 104:
                    DigitalClock = (global::ClockControl)target;
                    break;
                case 105:
                    PlaylistView = (global::PlaylistPanel)target;
                    break;
                case 106:
                    SettingsView = (global::SettingsPanel)target;
                    break;
                case 107:
                    ProgressView = (global::ProgressPanel)target;
                    break;
                case 108:
                    VolumeView = (global::VolumePanel)target;
                    break;
                case 109:
                    RecordingSchedule = (global::RecordingSchedule)target;
                    break;
                case 110:
                    InfoOverlay = (global::ErrorPanel)target;
                    break;
                case 111:
                    PageLoadingIndicator = (global::libthemes.Controls.Loaders.LoadingIndicator)target;
                    break;
                // Any id without a case sets initialized instead of wiring an element.
                default:
                    initialized = true;
                    break;
            }
        }

        /// <summary>
        /// Keeps an entry when FastIndexOfStringInsensitive finds searchText in its title, that is,
        /// returns anything but -1; each item is cast to M3UEntry, so another item type throws
        /// InvalidCastException.
        /// </summary>
        private bool FilterChannel(object item) => ((M3UEntry)item).Title.FastIndexOfStringInsensitive(searchText) != -1;
        /// <summary>
        /// Same title match as FilterChannel, applied to movie entries.
        /// </summary>
        private bool FilterMovie(object item) => ((M3UEntry)item).Title.FastIndexOfStringInsensitive(searchText) != -1;
        /// <summary>
        /// Same title match as FilterChannel, applied to series entries.
        /// </summary>
        private bool FilterSeries(object item) => ((M3UEntry)item).Title.FastIndexOfStringInsensitive(searchText) != -1;

        /// <summary>
        /// With no logo URL the playlist view is made fully transparent at once; otherwise a show
        /// or hide storyboard runs according to IsExpanded, and only that branch raises a property
        /// change.
        /// </summary>
        private void PlayLogoAnimation()
        {
            if (logoUrl.IsNullOrEmpty())
            {
                PlaylistView.Opacity = 0;
            }
            else
            {
                if (IsExpanded())
                {
                    // Both storyboards are looked up by ResourceStrings key and started on
                    // PlaylistView as their target.
                    Storyboard showStoryboard = GetResource<Storyboard>(ResourceStrings.Get(1330216251));
                    showStoryboard.Begin(PlaylistView);
                }
                else
                {
                    Storyboard hideStoryboard = GetResource<Storyboard>(ResourceStrings.Get(1330185446));
                    hideStoryboard.Begin(PlaylistView);
                }

                RaisePropertyChanged(ResourceStrings.Get(1330185997));
            }
        }

        /// <summary>
        /// Takes a separate copy of the current channels so the reset button can bring the list
        /// back after it changes; an empty list still yields a new empty backup, and the reset
        /// button is enabled either way.
        /// </summary>
        private void BackupChannels()
        {
            channelsBackup = (channels.Count > 0) ? new List<M3UEntry>(channels) : new List<M3UEntry>();
            ChannelsResetButton.IsEnabled = true;
        }

        /// <summary>
        /// Same as BackupChannels for the movie list and its reset button.
        /// </summary>
        private void BackupMovies()
        {
            moviesBackup = (movies.Count > 0) ? new List<M3UEntry>(movies) : new List<M3UEntry>();
            MoviesResetButton.IsEnabled = true;
        }

        /// <summary>
        /// Same as BackupChannels for the series list and its reset button.
        /// </summary>
        private void BackupSeries()
        {
            seriesBackup = (series.Count > 0) ? new List<M3UEntry>(series) : new List<M3UEntry>();
            SeriesResetButton.IsEnabled = true;
        }

        /// <summary>
        /// Only the middle mouse button opens the player context menu; other buttons are ignored
        /// here.
        /// </summary>
        private void OpenContextMenuOnClick(object sender, MouseStateEventArgs e)
        {
            if (e.Button == MouseInput.Middle)
            {
                // Opening is passed to DispatcherHelper.CheckBeginInvokeOnUI instead of setting
                // PlayerMenu.IsOpen in this handler.
                DispatcherHelper.CheckBeginInvokeOnUI(OpenContextMenu);
            }
        }

        private void OpenContextMenu()
        {
            PlayerMenu.IsOpen = true;
        }

        /// <summary>
        /// Converts the event location to screen coordinates and compares it with the last stored
        /// point, so repeated events at the same spot don't count as activity.
        /// </summary>
        private void TrackMouseMovement(object sender, MouseStateEventArgs e)
        {
            System.Windows.Point position = this.PointToScreen(e.Location);

            if ((position.X != lastMousePosition.X) || (position.Y != lastMousePosition.Y))
            {
                // Only a real position change moves lastMouseMove forward, and that timestamp is
                // what UpdateControlsVisibility measures idle time from.
                lastMouseMove = DateTime.UtcNow;
            }

            lastMousePosition = position;
        }

        private void ResetIdleTimer(object sender, EventArgs e)
        {
            // Moves the last activity 10 seconds into the past, well beyond the 3000 ms limit, so
            // the next visibility tick treats the user as idle and fades the controls out at once,
            // unless the mouse is over a panel or the menu is open.
            lastMouseMove = DateTime.UtcNow - TimeSpan.FromSeconds(10);
        }

        /// <summary>
        /// Runs on a tick and fades the top panel, bottom panel and playlist border out after 3000
        /// ms without mouse movement, or back in otherwise. Example: a last move at 10.0 s and a
        /// tick at 12.5 s give 2500 ms, below the limit, so the fade-in branch runs if BottomPanel
        /// is not already at opacity 1.
        /// </summary>
        private void UpdateControlsVisibility(object sender, EventArgs e)
        {
            TimeSpan idleTime = DateTime.UtcNow - lastMouseMove;

            // Hovering any panel or keeping PlayerMenu open blocks hiding however long the mouse
            // has been still.
            if ((idleTime.TotalMilliseconds >= 3000) && (!PlaylistGrid.IsMouseOver && !BottomPanel.IsMouseOver && !TopPanel.IsMouseOver && !PlayerMenu.IsOpen && !PlaylistBorder.IsMouseOver))
            {
                // BottomPanel.Opacity acts as the shown/hidden state: 0 means the fade-out already
                // ran, so it isn't restarted on every tick.
                if (BottomPanel.Opacity != 0)
                {
                    Storyboard fadeOut = GetResource<Storyboard>(ResourceStrings.Get(1330213660));
                    // The shared storyboard is cloned so HideCursorAndFocus is attached to this
                    // run's copy only and handlers don't pile up on the resource.
                    Storyboard fadeOutClone = fadeOut.Clone();
                    fadeOutClone.Completed += HideCursorAndFocus;
                    fadeOutClone.Begin(TopPanel);
                    fadeOutClone.Begin(BottomPanel);
                    fadeOutClone.Begin(PlaylistBorder);
                    double hiddenOffset = -40;
                    // A right margin of -40 slides the playlist border outward as it fades; the
                    // fade-in branch animates the margin back to 0.
                    ThicknessAnimation slideOut = new ThicknessAnimation(new System.Windows.Thickness(0, 0, hiddenOffset, 0), animationDuration);
                    PlaylistBorder.BeginAnimation(System.Windows.Controls.Border.MarginProperty, slideOut);
                }
            }
            else if (BottomPanel.Opacity != 1)
            {
                Storyboard fadeIn = GetResource<Storyboard>(ResourceStrings.Get(1330213015));
                Storyboard fadeInClone = fadeIn.Clone();
                fadeInClone.Begin(TopPanel);
                fadeInClone.Begin(BottomPanel);

                // The playlist border is only brought back while the playlist grid is not visible.
                if (PlaylistGrid.Visibility != Visibility.Visible)
                {
                    Storyboard borderFadeIn = GetResource<Storyboard>(ResourceStrings.Get(1330186039));
                    Storyboard borderFadeInClone = borderFadeIn.Clone();
                    // Visibility is restored before the fade starts, because HideCursorAndFocus
                    // set it to Hidden at the end of the last fade-out.
                    PlaylistBorder.Visibility = Visibility.Visible;
                    borderFadeInClone.Begin(PlaylistBorder);
                    ThicknessAnimation slideIn = new ThicknessAnimation(new System.Windows.Thickness(0), animationDuration);
                    PlaylistBorder.BeginAnimation(System.Windows.Controls.Border.MarginProperty, slideIn);
                }
            }
        }

        /// <summary>
        /// Runs when the fade-out clone completes: hides the playlist border, hides the cursor over
        /// the video and moves focus to the page so key handling continues.
        /// </summary>
        private void HideCursorAndFocus(object sender, EventArgs e)
        {
            PlaylistBorder.Visibility = Visibility.Hidden;
            VideoView.HideCursor();
            FocusTarget.Focus();
        }

        private void UpdateClock(object sender, EventArgs e)
        {
            // Uses local time, not UTC, and sets hours, minutes and seconds from one DateTime.Now
            // reading so the three parts agree.
            System.DateTime now = System.DateTime.Now;
            DigitalClock.Hours = now.Hour;
            DigitalClock.Minutes = now.Minute;
            DigitalClock.Seconds = now.Second;
        }

        private void OnFilesDropped(object sender, MouseDragDropEventArgs e)
        {
            OpenFiles(e.Files);
        }

        /// <summary>
        /// Picks one of three routes from the upper-cased extension of path; the index only travels
        /// in the context. An extension matching none of the routes and not found in
        /// ImageExtensions leaves the player untouched.
        /// </summary>
        private void LoadMediaFile(string path, int index)
        {
            MediaOpenContext context = new MediaOpenContext();
            context.Page = this;
            context.FilePath = path;
            context.Index = index;
            context.Extension = context.FilePath.SafeExtension().FastToUpper();

            MediaOpenState state = new MediaOpenState();
            state.Context = context;
            string extension = state.Context.Extension;

            // Playlist route: a new CancellationTokenSource is created, a loading page with a
            // cancel hook is shown, and the channel list is cleared before LoadPlaylistAsync
            // starts on the thread pool.
            if ((extension == ResourceStrings.Get(1330184743)) || (extension == ResourceStrings.Get(1330184794)))
            {
                subtitleCts = new System.Threading.CancellationTokenSource();

                state.LoadingPage = new LoadingPage();
                state.LoadingPage.CancelClick += state.OnCancelClick;

                ShowPage(state.LoadingPage);

                channels.Clear();

                // The token passed to Task.Run only stops the task from starting if it is already
                // cancelled; cancellation later on depends on LoadPlaylistAsync or OnCancelClick.
                System.Threading.Tasks.Task.Run(new Func<Task>(state.LoadPlaylistAsync), subtitleCts.Token);
            }
            else if ((extension == ResourceStrings.Get(1330184782)) || (extension == ResourceStrings.Get(1330184769)) || (extension == ResourceStrings.Get(1330184820)) || (extension == ResourceStrings.Get(1330184815)))
            {
                // Subtitle route: acts only while media is loaded, removing the current subtitle
                // before adding the file and showing its file name in the notification.
                if (mediaPlayer.IsMediaLoaded)
                {
                    mediaPlayer.RemoveSubtitle();
                    mediaPlayer.AddSubtitle(state.Context.FilePath);
                    this.NotificationMessage = ResourceStrings.Get(1330216339) + state.Context.FilePath.SafeFileName();
                }
            }
            else
            {
                // Image route: when Context.Matches finds an image extension, the file name and
                // the configured logo size are packed into a SubtitleUpdateState whose Apply is
                // handed to DispatcherHelper.CheckBeginInvokeOnUI.
                bool isImage = MediaFormats.ImageExtensions.AnyEnumerable(state.Context.Matches);
                if (isImage)
                {
                    SubtitleUpdateState logoState = new SubtitleUpdateState();
                    logoState.State = state;
                    logoState.FileName = logoState.State.Context.FilePath.SafeFileName();
                    logoState.LogoSize = AppConfig.PlayerSettings.Instance.LogoSize;
                    DispatcherHelper.CheckBeginInvokeOnUI(logoState.Apply);
                }
            }
        }

        private void PopulateTrackMenus()
        {
            // TrackList maps a track kind to a dictionary of tracks; a null or empty map leaves
            // every track menu as it is.
            Dictionary<string, Dictionary<string, string>> trackList = mediaPlayer.TrackList;

            if ((trackList != null) && (trackList.Count > 0))
            {
                // A kind gets a menu only with more than one track, so media with a single video
                // track keeps VideoTrackMenu disabled; the same rule applies to audio and
                // subtitles below.
                if ((trackList.TryGetValue(ResourceStrings.Get(1330186073), out Dictionary<string, string> videoTracks)) && (videoTracks != null) && (videoTracks.Count > 1))
                {
                    // The state object carries the page and the currently selected track into
                    // AddMenuItem, which is called for each track entry.
                    VideoTrackMenuState videoState = new VideoTrackMenuState();
                    videoState.Page = this;
                    videoState.CurrentTrack = mediaPlayer.VideoTrack;
                    videoTracks.ForEachEnumerable(videoState.AddMenuItem, CancellationToken.None);
                    VideoTrackMenu.IsEnabled = true;
                }

                if ((trackList.TryGetValue(ResourceStrings.Get(1330186061), out Dictionary<string, string> audioTracks)) && (audioTracks != null) && (audioTracks.Count > 1))
                {
                    AudioTrackMenuState audioState = new AudioTrackMenuState();
                    audioState.Page = this;
                    audioState.CurrentTrack = mediaPlayer.AudioTrack;
                    audioTracks.ForEachEnumerable(audioState.AddMenuItem, CancellationToken.None);
                    AudioTrackMenu.IsEnabled = true;
                }

                if ((trackList.TryGetValue(ResourceStrings.Get(1330186049), out Dictionary<string, string> subtitleTracks)) && (subtitleTracks != null) && (subtitleTracks.Count > 1))
                {
                    SubtitleTrackMenuState subtitleState = new SubtitleTrackMenuState();
                    subtitleState.Page = this;
                    subtitleState.CurrentTrack = mediaPlayer.SubtitleTrack;
                    subtitleTracks.ForEachEnumerable(subtitleState.AddMenuItem, CancellationToken.None);
                    SubtitleTrackMenu.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Empties the video, audio and subtitle track menus; each item's Click handler is removed
        /// before the items are cleared. A menu that already has no items is left as it is,
        /// including its IsEnabled state.
        /// </summary>
        private void ClearTrackMenus()
        {
            int index;
            int count = VideoTrackMenu.Items.Count;
            MenuItem item;

            if (count > 0)
            {
                for (index = 0; index < count; index++)
                {
                    // The as-cast skips entries that aren't MenuItem, so those have no handler to
                    // remove.
                    item = VideoTrackMenu.Items[index] as MenuItem;

                    if (item != null)
                    {
                        item.Click -= OnVideoTrackClick;
                    }
                }

                VideoTrackMenu.Items.Clear();
                VideoTrackMenu.IsEnabled = false;
            }

            count = AudioTrackMenu.Items.Count;

            if (count > 0)
            {
                for (index = 0; index < count; index++)
                {
                    item = AudioTrackMenu.Items[index] as MenuItem;

                    if (item != null)
                    {
                        item.Click -= OnAudioTrackClick;
                    }
                }

                AudioTrackMenu.Items.Clear();
                AudioTrackMenu.IsEnabled = false;
            }

            count = SubtitleTrackMenu.Items.Count;

            if (count > 0)
            {
                for (index = 0; index < count; index++)
                {
                    item = SubtitleTrackMenu.Items[index] as MenuItem;

                    if (item != null)
                    {
                        item.Click -= OnSubtitleTrackClick;
                    }
                }

                SubtitleTrackMenu.Items.Clear();
                SubtitleTrackMenu.IsEnabled = false;
            }
        }

        /// <summary>
        /// Clears the title, shows a stop notification, stops mpv and then unloads media;
        /// StopAndReport follows the same order and also writes a line to the error log.
        /// </summary>
        private void StopPlayback()
        {
            MediaTitleText.Text = StringExtensions.Empty;
            NotificationMessage = ResourceStrings.Get(1330186107);
            mediaPlayer.Stop();
            UnloadMedia();
        }

        private void StopAndReport()
        {
            MediaTitleText.Text = StringExtensions.Empty;
            this.NotificationMessage = ResourceStrings.Get(1330186091);
            AppConfig.ErrorLog.Write(ResourceStrings.Get(1330186124));
            mediaPlayer.Stop();
            UnloadMedia();
        }

        /// <summary>
        /// The snapshot menu stays disabled from here until OnMediaLoaded runs for the new entry.
        /// </summary>
        private void PlayNextEntry()
        {
            SnapshotMenu.IsEnabled = false;
            PlayEntry(GetSelectedEntry());
            this.NotificationMessage = ResourceStrings.Get(1330186193);
        }

        /// <summary>
        /// Moves the selection through SelectAdjacentEntry(true) instead of calling PlayEntry, and
        /// disables snapshots until the next media load.
        /// </summary>
        private void PlayPreviousEntry()
        {
            SnapshotMenu.IsEnabled = false;
            SelectAdjacentEntry(true);
            this.NotificationMessage = ResourceStrings.Get(1330186179);
        }

        /// <summary>
        /// Does the same steps as PlayNextEntry: disables snapshots, plays the selected entry and
        /// shows the same notification.
        /// </summary>
        private void PlayAfterCurrent()
        {
            SnapshotMenu.IsEnabled = false;
            PlayEntry(GetSelectedEntry());
            this.NotificationMessage = ResourceStrings.Get(1330186193);
        }

        /// <summary>
        /// Does the same steps as PlayPreviousEntry under another name.
        /// </summary>
        private void ToggleRepeat()
        {
            SnapshotMenu.IsEnabled = false;
            SelectAdjacentEntry(true);
            this.NotificationMessage = ResourceStrings.Get(1330186179);
        }

        /// <summary>
        /// Enables the subtitle and snapshot menus, shows the media-loaded elements and logs the
        /// title with the URL cut down by RedactUrl.
        /// </summary>
        private void OnMediaLoaded()
        {
            SubtitlesMenu.IsEnabled = true;
            MediaLoadedVisibility = Visibility.Visible;

            // EpgNotification is only overwritten when currentEpg is set, so a null currentEpg
            // leaves the previous value in place.
            if (currentEpg != null)
            {
                EpgNotification = currentEpg;
            }

            this.NotificationMessage = ResourceStrings.Get(1330186221) + mediaPlayer.MediaTitle;
            SnapshotMenu.IsEnabled = true;
            AppConfig.ErrorLog.Write(string.Format(ResourceStrings.Get(1330185756), mediaPlayer.MediaTitle, RedactUrl(mediaPlayer.CurrentUrl)));
        }

        private static string RedactUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.GetLeftPart(UriPartial.Authority) : url;
        }

        private void UpdatePlaybackTime()
        {
            // IsBuffering follows mpv's paused-for-cache flag but is only set to false when it was
            // true, so a normal tick doesn't reassign it.
            bool isPausedForCache = mediaPlayer.IsPausedForCache;

            if (isPausedForCache)
            {
                IsBuffering = true;
            }
            else if (IsBuffering)
            {
                IsBuffering = false;
            }

            DurationPlayer = mediaPlayer.Duration;
            PositionPlayer = mediaPlayer.Position;
            // Duration and position are read once into the properties and then turned into display
            // strings by ConvertSecToTime.
            DurationTime = FormatTimeHelper.ConvertSecToTime(DurationPlayer);
            PositionTime = FormatTimeHelper.ConvertSecToTime(PositionPlayer);
        }

        /// <summary>
        /// With media loaded, mpv shows its own info; with none, infoTimer is stopped and a text
        /// message is shown in its place.
        /// </summary>
        private void ShowMediaInfo()
        {
            if (mediaPlayer.IsMediaLoaded)
            {
                mediaPlayer.ShowInfo();
            }
            else
            {
                infoTimer.Stop();
                mediaPlayer.ShowText(StringExtensions.Empty, ResourceStrings.Get(1330185139));
            }
        }
    }
}
