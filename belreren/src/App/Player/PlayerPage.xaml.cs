/*
 * Handles the player page's user actions: aspect-ratio cycling, clock placement, snapshots,
 * subtitles, repeat mode, recording schedules, picture sliders, the playlist slide-in and hiding
 * controls by width. Most handlers act on the shared mediaPlayer and also write the chosen value
 * into AppConfig.PlayerSettings.Instance, which Cleanup saves after resetting the repeat mode and
 * the current entry. Recording goes through SchedulerService and scheduleTimer: ApplySchedule
 * registers start and stop times and starts the timer, OnScheduleTick polls the service and routes
 * start, stop or status work to the UI, and StopRecording or ResetSchedulePanel clear it. Panels
 * appear and disappear by cloning storyboard resources and beginning them on the target element.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using libmpv.Extensions;
using libmpv.VistaDialog;
using belreren.Controls.Subtitles;
using belreren.Helpers;
using belreren.Scheduling;

namespace App.Player;

public sealed partial class PlayerPage : Page, INotifyPropertyChanged
{
	/// <summary>
	/// Moves the check mark to the next aspect-ratio item. If a checked index below Count - 3 is
	/// found, that item is unchecked and the following item is applied. Otherwise, when nothing is
	/// checked or the checked item is near the end, it wraps to item 0. Example: with 8 items and
	/// index 2 checked, index 3 is chosen. With index 5 checked, 5 is not below 5, so item 0 is
	/// chosen.
	/// </summary>
	private void CycleAspectRatio(object @object, RoutedEventArgs routedEventArgs)
	{
		// A result of -1 means nothing is checked and sends control to the wrap-around branch.
		int checkedIndex = AspectRatioMenu.Items.IndexOfEnumerable((object x) => ((MenuItem)x).IsChecked);
		if (checkedIndex != -1 && checkedIndex < AspectRatioMenu.Items.Count - 3)
		{
			((MenuItem)AspectRatioMenu.Items[checkedIndex]).IsChecked = false;
			// If the next entry is not a MenuItem, the old item stays unchecked and no ratio is
			// applied.
			if (AspectRatioMenu.Items[checkedIndex + 1] is MenuItem menuItem)
			{
				aspectRatio = menuItem.Header.ToString();
				// An empty header is replaced by a fixed resource string before it reaches the
				// player.
				if (aspectRatio.IsNullOrEmpty())
				{
					aspectRatio = ResourceStrings.atv(1330184543);
				}
				mediaPlayer.AspectRatio = aspectRatio;
				menuItem.IsChecked = true;
				// The same ratio text is shown as a notification and written to the log.
				NotificationMessage = string.Format(ResourceStrings.atv(1330184867), aspectRatio);
				AppConfig.ErrorLog.arp(string.Format(ResourceStrings.atv(1330184907), aspectRatio));
			}
		}
		else if (AspectRatioMenu.Items[0] is MenuItem firstItem)
		{
			aspectRatio = firstItem.Header.ToString();
			if (aspectRatio.IsNullOrEmpty())
			{
				aspectRatio = ResourceStrings.atv(1330184543);
			}
			mediaPlayer.AspectRatio = aspectRatio;
			// Unlike the forward branch, this one rechecks every item by header text, which clears
			// the previous check mark wherever it was.
			CheckAspectRatioItem(aspectRatio);
			NotificationMessage = string.Format(ResourceStrings.atv(1330184867), aspectRatio);
			AppConfig.ErrorLog.arp(string.Format(ResourceStrings.atv(1330184907), aspectRatio));
		}
	}

	/// <summary>
	/// Reads the corner index from the clicked item's Uid. 0 is top-right, 1 bottom-right, 2
	/// top-left and 3 bottom-left. Each sits 50 px in from its side, and 50 px from the top or 110
	/// px from the bottom. Any other value leaves the clock where it is, but the value is still
	/// saved.
	/// </summary>
	private void SetDigitalClockAlignment(object @object, RoutedEventArgs routedEventArgs)
	{
		if (!(@object is MenuItem menuItem))
		{
			return;
		}
		int newAlignment = FastNumber.ParseInt(menuItem.Uid);
		switch (newAlignment)
		{
		case 0:
			DigitalClock.HorizontalAlignment = HorizontalAlignment.Right;
			DigitalClock.VerticalAlignment = VerticalAlignment.Top;
			DigitalClock.Margin = new Thickness(0.0, 50.0, 50.0, 0.0);
			break;
		case 1:
			DigitalClock.HorizontalAlignment = HorizontalAlignment.Right;
			DigitalClock.VerticalAlignment = VerticalAlignment.Bottom;
			DigitalClock.Margin = new Thickness(0.0, 0.0, 50.0, 110.0);
			break;
		case 2:
			DigitalClock.HorizontalAlignment = HorizontalAlignment.Left;
			DigitalClock.VerticalAlignment = VerticalAlignment.Top;
			DigitalClock.Margin = new Thickness(50.0, 50.0, 0.0, 0.0);
			break;
		case 3:
			DigitalClock.HorizontalAlignment = HorizontalAlignment.Left;
			DigitalClock.VerticalAlignment = VerticalAlignment.Bottom;
			DigitalClock.Margin = new Thickness(50.0, 0.0, 0.0, 110.0);
			break;
		}
		int digitalClockAlignment = AppConfig.PlayerSettings.Instance.DigitalClockAlignment;
		// The check marks move only when both the saved and the new index fall inside the four
		// corner items. The old index has to be read before the save below overwrites it.
		if (DigitalClock.ContextMenu != null && digitalClockAlignment < 4 && newAlignment < 4)
		{
			((MenuItem)DigitalClock.ContextMenu.Items[digitalClockAlignment]).IsChecked = false;
			((MenuItem)DigitalClock.ContextMenu.Items[newAlignment]).IsChecked = true;
		}
		AppConfig.PlayerSettings.Instance.DigitalClockAlignment = newAlignment;
	}

	/// <summary>
	/// Checks each item whose header text equals selected and unchecks the rest. With duplicate
	/// headers every match is checked, and with no match all items are cleared.
	/// </summary>
	private void CheckAspectRatioItem(string selected)
	{
		for (int i = 0; i < AspectRatioMenu.Items.Count; i++)
		{
			if (AspectRatioMenu.Items[i] is MenuItem menuItem)
			{
				string value = menuItem.Header.ToString();
				menuItem.IsChecked = value == selected;
			}
		}
	}

	/// <summary>
	/// Returns the page to its no-media state. It stops the info overlay and idle timer, clears the
	/// cover art and EPG note, and resets the slider to 0 of 100. It also hides media-only
	/// controls, turns the record toggle off and puts the same placeholder in both time fields.
	/// </summary>
	private void UnloadMedia()
	{
		if (infoTimer != null && infoTimer.IsEnabled)
		{
			infoTimer.Stop();
			// Showing empty text clears the on-screen info that ToggleInfoOverlay put up.
			mediaPlayer.ShowText(StringExtensions.Empty, ResourceStrings.atv(1330185139));
		}
		SnapshotMenu.IsEnabled = false;
		IsBuffering = false;
		EpgNotification = null;
		CoverImage.Visibility = Visibility.Collapsed;
		CoverImage.Source = null;
		if (idleTimer != null && idleTimer.IsEnabled)
		{
			idleTimer.Stop();
			// mediaPlayer.Stop is tied to a running idle timer, so unloading while that timer is
			// off does not stop the player here.
			mediaPlayer.Stop();
			AppConfig.ErrorLog.arp(ResourceStrings.atv(1330185125));
		}
		ScheduleText.Visibility = Visibility.Collapsed;
		ResetMediaInfo();
		this.ToggleIsPlaying = false;
		ProgressSlider.Value = 0.0;
		ProgressSlider.Maximum = 100.0;
		MediaLoadedVisibility = Visibility.Collapsed;
		SubtitlesMenu.IsEnabled = false;
		RecordMenu.IsChecked = false;
		// FindResource throws when the key is missing. The empty catch lets the reset continue so
		// the time fields are still cleared.
		try
		{
			RecordIcon.Fill = (Brush)FindResource(ResourceStrings.atv(1330203361));
		}
		catch
		{
		}
		DurationTime = ResourceStrings.atv(1330184525);
		PositionTime = ResourceStrings.atv(1330184525);
	}

	/// <summary>
	/// Sets disposed first so the finalizer will not queue this again. It then releases the
	/// cancellation sources and stops the clock, reconnect, idle, overlay and info timers. After
	/// saving settings, it detaches player and input handlers and calls the app-level shutdown
	/// routines.
	/// </summary>
	private void Cleanup()
	{
		disposed = true;
		// Each source is nulled after disposal so later null-conditional uses skip it.
		playbackCts?.Dispose();
		playbackCts = null;
		subtitleCts?.Dispose();
		subtitleCts = null;
		snapshotCts?.Dispose();
		snapshotCts = null;
		clockTimer?.Stop();
		reconnectTimer?.Stop();
		idleTimer?.Stop();
		overlayTimer?.Stop();
		infoTimer?.Stop();
		// Repeat mode and current entry are reset before the settings are saved below.
		SetRepeatMode(RepeatMode2.None);
		SetCurrentEntry(null);
		AppConfig.PlayerSettings.SaveConfig();
		AppConfig.ErrorLog.arp(ResourceStrings.atv(1330185484));
		// A failure while stopping the player or unsubscribing is swallowed, so the UI
		// unsubscription and shutdown calls below still run.
		try
		{
			if (mediaPlayer != null)
			{
				IsBuffering = false;
				mediaPlayer.Stop();
				// Player handlers are removed only when HasPlayerEvents reports them attached.
				if (HasPlayerEvents())
				{
					mediaPlayer.MediaPaused -= OnMediaPaused;
					mediaPlayer.MediaResumed -= OnMediaResumed;
					mediaPlayer.MediaLoaded -= OnMediaLoaded;
					mediaPlayer.MediaError -= OnMediaError;
					mediaPlayer.MediaFinished -= OnMediaFinished;
					mediaPlayer.MediaUnloaded -= OnMediaUnloaded;
				}
			}
		}
		catch
		{
		}
		try
		{
			if (VideoView != null)
			{
				VideoView.VideoMouseWheel -= OnVideoMouseWheel;
				VideoView.VideoPreviewKeyDown -= OnKeyDownAsync;
			}
			ChannelList.MouseDoubleClick -= OnChannelDoubleClick;
			MovieList.MouseDoubleClick -= OnMovieDoubleClick;
			SeriesList.MouseDoubleClick -= OnSeriesDoubleClick;
			ChannelList.PreviewKeyDown -= OnKeyDownAsync;
			MovieList.PreviewKeyDown -= OnKeyDownAsync;
			SeriesList.PreviewKeyDown -= OnKeyDownAsync;
			Drop -= OnDrop;
			DragEnter -= OnDragEnter;
			ChannelList.Drop -= OnDrop;
			ChannelList.DragEnter -= OnDragEnter;
			AppConfig.djd();
		}
		catch
		{
		}
		// These calls sit outside both try blocks, so an exception here reaches the caller.
		AppConfig.ayr();
		AppConfig.ayn(AppConfig.AppScreen.axy);
		AppConfig.dit();
		AppShutdown.dkb();
	}

	/// <summary>
	/// Makes the page its own focus scope and focuses it, so keyboard input goes to the page after
	/// a click.
	/// </summary>
	private void FocusPageOnClick(object @object, MouseButtonEventArgs mouseButtonEventArgs)
	{
		FocusManager.SetIsFocusScope(this, value: true);
		FocusManager.SetFocusedElement(this, this);
	}

	/// <summary>
	/// infoTimer.IsEnabled is the on/off state: starting the timer shows the info, and stopping it
	/// clears the text. With no media loaded and the timer off, nothing happens.
	/// </summary>
	private void ToggleInfoOverlay(object @object, RoutedEventArgs routedEventArgs)
	{
		if (mediaPlayer.IsMediaLoaded && !infoTimer.IsEnabled)
		{
			infoTimer.Start();
			mediaPlayer.ShowInfo();
		}
		else if (infoTimer.IsEnabled)
		{
			infoTimer.Stop();
			mediaPlayer.ShowText(StringExtensions.Empty, ResourceStrings.atv(1330185139));
		}
	}

	/// <summary>
	/// The busy flag keeps snapshots from overlapping. The finally block releases it even when the
	/// snapshot throws.
	/// </summary>
	private void TakeSnapshot(object @object, RoutedEventArgs routedEventArgs)
	{
		if (IsBusy() || !mediaPlayer.IsPlaying)
		{
			return;
		}
		SetBusy(true);
		try
		{
			if (StringExtensions.IsNullOrEmpty(AppConfig.PlayerSettings.Instance.SnapshotsLocation))
			{
				// With no configured folder, a default under the user's personal documents folder
				// is stored back into settings, so later snapshots reuse it.
				AppConfig.PlayerSettings.Instance.SnapshotsLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ResourceStrings.atv(1330202340), ResourceStrings.atv(1330202949));
			}
			mediaPlayer.TakeSnapshot(SnapshotNaming.aua(AppConfig.PlayerSettings.Instance.SnapshotsLocation, ResourceStrings.atv(1330216574), ResourceStrings.atv(1330216557)));
			NotificationMessage = ResourceStrings.atv(1330216551);
		}
		catch (Exception ex)
		{
			// Errors become a notification with the exception type and message instead of
			// propagating.
			NotificationMessage = string.Format(ResourceStrings.atv(1330216371), ex.GetType(), ex.Message);
		}
		finally
		{
			SetBusy(false);
		}
	}

	/// <summary>
	/// Only one file can be picked. RemoveSubtitle runs before AddSubtitle so the chosen file takes
	/// the place of the current subtitle.
	/// </summary>
	private void OpenSubtitleFile(object @object, RoutedEventArgs routedEventArgs)
	{
		if (mediaPlayer == null || !mediaPlayer.IsMediaLoaded)
		{
			return;
		}
		VistaOpenFileDialog vistaOpenFileDialog = new VistaOpenFileDialog
		{
			Multiselect = false
		};
		vistaOpenFileDialog.Title = ResourceStrings.atv(1330185509);
		vistaOpenFileDialog.RestoreDirectory = true;
		vistaOpenFileDialog.Filter = ResourceStrings.atv(1330185553);
		// ShowDialog returns a nullable bool here, and only a true result loads the file.
		if (vistaOpenFileDialog.ShowDialog(AppConfig.ayn()).Value)
		{
			string fileName = vistaOpenFileDialog.FileName;
			mediaPlayer.RemoveSubtitle();
			mediaPlayer.AddSubtitle(fileName);
			NotificationMessage = ResourceStrings.atv(1330216339) + fileName.SafeFileName();
		}
	}

	/// <summary>
	/// Runs on each tick of scheduleTimer. Once the service has no tasks left, the timer stops
	/// itself and OnSchedulesFinished runs. Every result is routed through
	/// DispatcherHelper.CheckInvokeOnUI rather than called directly.
	/// </summary>
	private void OnScheduleTick(object @object, EventArgs e)
	{
		if (!SchedulerService.HasScheduledTasks())
		{
			scheduleTimer.Stop();
			DispatcherHelper.CheckInvokeOnUI(OnSchedulesFinished);
			return;
		}
		switch (SchedulerService.CheckSchedules())
		{
		case ScheduledAction.StartRecording:
			DispatcherHelper.CheckInvokeOnUI(StartScheduledRecording);
			break;
		case ScheduledAction.StopRecording:
			DispatcherHelper.CheckInvokeOnUI(StopScheduledRecording);
			break;
		// Any other result only updates the schedule status.
		default:
			DispatcherHelper.CheckInvokeOnUI(UpdateScheduleStatus);
			break;
		}
	}

	/// <summary>
	/// Steps the saved mode from 0 to 1 to 2 and back to 0, matching None, One and All. Each step
	/// updates the player, the setting, the icon, a notification and the log. Any saved value other
	/// than 0 or 1 returns to None.
	/// </summary>
	private void CycleRepeatMode(object @object, RoutedEventArgs routedEventArgs)
	{
		// If an icon resource is missing, FindResource throws after the mode is already applied
		// and saved, so the empty catch skips only the notification and the log.
		try
		{
			switch (AppConfig.PlayerSettings.Instance.RepeatMode)
			{
			case 0:
				SetRepeatMode(RepeatMode2.One);
				AppConfig.PlayerSettings.Instance.RepeatMode = 1;
				RepeatIcon.Data = (Geometry)FindResource(ResourceStrings.atv(1330216067));
				NotificationMessage = ResourceStrings.atv(1330185612);
				AppConfig.ErrorLog.arp(ResourceStrings.atv(1330185661));
				break;
			case 1:
				SetRepeatMode(RepeatMode2.All);
				AppConfig.PlayerSettings.Instance.RepeatMode = 2;
				RepeatIcon.Data = (Geometry)FindResource(ResourceStrings.atv(1330216106));
				NotificationMessage = ResourceStrings.atv(1330185676);
				AppConfig.ErrorLog.arp(ResourceStrings.atv(1330185725));
				break;
			default:
				SetRepeatMode(RepeatMode2.None);
				AppConfig.PlayerSettings.Instance.RepeatMode = 0;
				RepeatIcon.Data = (Geometry)FindResource(ResourceStrings.atv(1330216084));
				NotificationMessage = ResourceStrings.atv(1330185228);
				AppConfig.ErrorLog.arp(ResourceStrings.atv(1330185277));
				break;
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Nothing happens when not playing. Starting opens the schedule panel instead of recording at
	/// once, while stopping ends the recording directly.
	/// </summary>
	private void ToggleRecording(object @object, RoutedEventArgs routedEventArgs)
	{
		if (mediaPlayer.IsPlaying && !mediaPlayer.IsRecording)
		{
			ShowSchedulePanel(null, new RoutedEventArgs());
		}
		else if (mediaPlayer.IsPlaying && mediaPlayer.IsRecording)
		{
			StopRecording(null, new RoutedEventArgs());
		}
	}

	/// <summary>
	/// Hides the schedule panel. When RecordingSchedule.dli() is false, the whole schedule is
	/// cleared and the timer stops. When dlg() is false, only the pending stop action is removed.
	/// </summary>
	private void ResetSchedulePanel(object @object, RoutedEventArgs routedEventArgs)
	{
		Storyboard storyboard = (Storyboard)FindResource(ResourceStrings.atv(1330216215));
		// Cloning gives each Begin its own storyboard instance rather than running the shared
		// resource itself.
		Storyboard clone = storyboard.Clone();
		clone.Begin(RecordingSchedule);
		if (!RecordingSchedule.dli())
		{
			scheduleTimer.Stop();
			ScheduleText.Visibility = Visibility.Collapsed;
			SchedulerService.ClearSchedules();
		}
		if (!RecordingSchedule.dlg())
		{
			SchedulerService.RemoveAction(ScheduledAction.StopRecording);
		}
	}

	/// <summary>
	/// Hides the panel, drops any running schedule, then registers a new one from the panel's date
	/// and time fields. Example: at 20:10, with start 20:00 today and stop 21:00 enabled, the start
	/// is past, so recording is scheduled from now until 21:00 and ScheduleText keeps its old text.
	/// </summary>
	private void ApplySchedule(object @object, RoutedEventArgs routedEventArgs)
	{
		Storyboard storyboard = (Storyboard)FindResource(ResourceStrings.atv(1330216215));
		Storyboard clone = storyboard.Clone();
		clone.Begin(RecordingSchedule);
		DateTime startDate = RecordingSchedule.dle();
		DateTime stopDate = RecordingSchedule.dcd();
		// A running timer is treated as an existing schedule and cleared first, so the new
		// schedule replaces it instead of adding to it.
		if (scheduleTimer.IsEnabled)
		{
			scheduleTimer.Stop();
			ScheduleText.Visibility = Visibility.Collapsed;
			SchedulerService.ClearSchedules();
		}
		DateTime now = DateTime.Now;
		DateTime? pStopTime = null;
		// A stop time is kept only when the stop option is on and it is later than now. Its date
		// comes from the stop date picker, with seconds fixed at 0.
		DateTime stopTime = new DateTime(stopDate.Year, stopDate.Month, stopDate.Day, RecordingSchedule.dce(), RecordingSchedule.dcf(), 0);
		if (RecordingSchedule.dlg() && stopTime > now)
		{
			pStopTime = stopTime;
		}
		// When dli() is false nothing is scheduled, even if a stop time was computed above.
		if (!RecordingSchedule.dli())
		{
			return;
		}
		// Seconds are always 0. When the start is earlier than now, recording starts immediately,
		// but only if a stop time exists. Otherwise nothing is scheduled.
		DateTime startTime = new DateTime(startDate.Year, startDate.Month, startDate.Day, RecordingSchedule.dlf(), RecordingSchedule.dlh(), 0);
		if (startTime < now)
		{
			if (pStopTime.HasValue)
			{
				// Now is passed as the start, so the service is asked to begin at once.
				SchedulerService.ScheduleRecording(now, pStopTime);
				ScheduleText.Visibility = Visibility.Visible;
				scheduleTimer.Start();
			}
		}
		else
		{
			// The start text uses the invariant culture, so it does not follow the user's locale.
			SchedulerService.ScheduleRecording(startTime, pStopTime);
			ScheduleText.Text = string.Format(ResourceStrings.atv(1330185292), startTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
			scheduleTimer.Start();
			ScheduleText.Visibility = Visibility.Visible;
		}
	}

	/// <summary>
	/// Opens the panel only while playing and not recording. With no schedule timer running, the
	/// panel is reset through dcc() and leftover schedules are cleared. A running schedule is left
	/// as it was.
	/// </summary>
	private void ShowSchedulePanel(object @object, RoutedEventArgs routedEventArgs)
	{
		if (mediaPlayer.IsPlaying && !mediaPlayer.IsRecording)
		{
			if (!scheduleTimer.IsEnabled)
			{
				RecordingSchedule.dcc();
				SchedulerService.ClearSchedules();
			}
			Storyboard storyboard = (Storyboard)FindResource(ResourceStrings.atv(1330184468));
			Storyboard clone = storyboard.Clone();
			clone.Begin(RecordingSchedule);
		}
	}

	/// <summary>
	/// The overlay is shown only with media loaded.
	/// </summary>
	private void ShowOverlayPanel(object @object, RoutedEventArgs routedEventArgs)
	{
		if (mediaPlayer.IsMediaLoaded)
		{
			Storyboard storyboard = (Storyboard)FindResource(ResourceStrings.atv(1330184468));
			Storyboard clone = storyboard.Clone();
			clone.Begin(InfoOverlay);
		}
	}

	/// <summary>
	/// Hiding runs without any check, so it is safe to call with no media.
	/// </summary>
	private void HideOverlayPanel(object @object, RoutedEventArgs routedEventArgs)
	{
		Storyboard storyboard = (Storyboard)FindResource(ResourceStrings.atv(1330216215));
		Storyboard clone = storyboard.Clone();
		clone.Begin(InfoOverlay);
	}

	private void OnSubtitleDownloaded(object @object, DownloadedSubEventArgs downloadedSubEventArgs)
	{
		if (mediaPlayer.IsMediaLoaded && downloadedSubEventArgs.FilePath.Any())
		{
			mediaPlayer.RemoveSubtitle();
			mediaPlayer.AddSubtitle(downloadedSubEventArgs.FilePath);
			NotificationMessage = ResourceStrings.atv(1330216339) + downloadedSubEventArgs.FilePath.SafeFileName();
		}
	}

	/// <summary>
	/// Resets the recording UI first, whether or not a recording is active. It then stops the
	/// schedule timer and clears remaining schedules, so pending scheduled actions are dropped too.
	/// </summary>
	private void StopRecording(object @object, RoutedEventArgs routedEventArgs)
	{
		RecordMenu.IsChecked = false;
		BusyIndicator.IsActive = false;
		ScheduleText.Visibility = Visibility.Collapsed;
		if (mediaPlayer.IsPlaying && mediaPlayer.IsRecording)
		{
			mediaPlayer.StopRecording();
			NotificationMessage = ResourceStrings.atv(1330185341);
			try
			{
				RecordIcon.Fill = (Brush)FindResource(ResourceStrings.atv(1330203361));
			}
			catch
			{
			}
		}
		scheduleTimer.Stop();
		if (SchedulerService.HasScheduledTasks())
		{
			SchedulerService.ClearSchedules();
		}
	}

	private void ToggleSettingsPopup(object @object, RoutedEventArgs routedEventArgs)
	{
		SettingsPopup.IsOpen = !SettingsPopup.IsOpen;
	}

	/// <summary>
	/// The slider's double is truncated to long for the player, while the setting keeps the exact
	/// value. Example: 12.7 sends 12 but saves 12.7. The three handlers below work the same way.
	/// </summary>
	private void OnContrastChanged(object @object, RoutedPropertyChangedEventArgs<double> routedPropertyChangedEventArgs)
	{
		mediaPlayer.Contrast = (long)routedPropertyChangedEventArgs.NewValue;
		AppConfig.PlayerSettings.Instance.Contrast = routedPropertyChangedEventArgs.NewValue;
	}

	private void OnBrightnessChanged(object @object, RoutedPropertyChangedEventArgs<double> routedPropertyChangedEventArgs)
	{
		mediaPlayer.Brightness = (long)routedPropertyChangedEventArgs.NewValue;
		AppConfig.PlayerSettings.Instance.Brightness = routedPropertyChangedEventArgs.NewValue;
	}

	private void OnSaturationChanged(object @object, RoutedPropertyChangedEventArgs<double> routedPropertyChangedEventArgs)
	{
		mediaPlayer.Saturation = (long)routedPropertyChangedEventArgs.NewValue;
		AppConfig.PlayerSettings.Instance.Saturation = routedPropertyChangedEventArgs.NewValue;
	}

	private void OnHueChanged(object @object, RoutedPropertyChangedEventArgs<double> routedPropertyChangedEventArgs)
	{
		mediaPlayer.Hue = (long)routedPropertyChangedEventArgs.NewValue;
		AppConfig.PlayerSettings.Instance.Hue = routedPropertyChangedEventArgs.NewValue;
	}

	/// <summary>
	/// Zero goes to the player, the slider and the saved setting so all three agree. The three
	/// reset methods below do the same.
	/// </summary>
	private void ResetContrast(object @object, RoutedEventArgs routedEventArgs)
	{
		mediaPlayer.Contrast = 0L;
		ContrastSlider.Value = 0.0;
		AppConfig.PlayerSettings.Instance.Contrast = 0.0;
	}

	private void ResetBrightness(object @object, RoutedEventArgs routedEventArgs)
	{
		mediaPlayer.Brightness = 0L;
		BrightnessSlider.Value = 0.0;
		AppConfig.PlayerSettings.Instance.Brightness = 0.0;
	}

	private void ResetSaturation(object @object, RoutedEventArgs routedEventArgs)
	{
		mediaPlayer.Saturation = 0L;
		SaturationSlider.Value = 0.0;
		AppConfig.PlayerSettings.Instance.Saturation = 0.0;
	}

	private void ResetHue(object @object, RoutedEventArgs routedEventArgs)
	{
		mediaPlayer.Hue = 0L;
		HueSlider.Value = 0.0;
		AppConfig.PlayerSettings.Instance.Hue = 0.0;
	}

	/// <summary>
	/// A click opens the playlist only while it is hidden. Clicks while it is visible do nothing
	/// here.
	/// </summary>
	private void OnPlaylistMouseDown(object @object, MouseButtonEventArgs mouseButtonEventArgs)
	{
		if (PlaylistGrid.Visibility != Visibility.Visible)
		{
			ShowPlaylist();
		}
	}

	/// <summary>
	/// Works as a toggle, so a visible playlist is hidden instead. Otherwise it runs the border
	/// storyboard and animates the border's right margin to -40 and the grid's margin to zero. It
	/// then shows the grid and sets TogglePlaylist.
	/// </summary>
	private void ShowPlaylist()
	{
		if (PlaylistGrid.Visibility == Visibility.Visible)
		{
			HidePlaylist(null, new RoutedEventArgs());
			return;
		}
		Storyboard storyboard = (Storyboard)FindResource(ResourceStrings.atv(1330213660));
		Storyboard clone = storyboard.Clone();
		clone.Begin(PlaylistBorder);
		// The Completed handler is attached to this clone only, so each opening subscribes once to
		// a fresh instance.
		clone.Completed += OnPlaylistShowCompleted;
		double hiddenOffset = -40.0;
		ThicknessAnimation animation = new ThicknessAnimation(new Thickness(0.0, 0.0, hiddenOffset, 0.0), animationDuration);
		PlaylistBorder.BeginAnimation(FrameworkElement.MarginProperty, animation);
		PlaylistGrid.Visibility = Visibility.Visible;
		Storyboard gridStoryboard = (Storyboard)FindResource(ResourceStrings.atv(1330185318));
		// This storyboard is begun directly from the resource, without cloning.
		gridStoryboard.Begin(PlaylistGrid);
		ThicknessAnimation gridAnimation = new ThicknessAnimation(new Thickness(0.0, 0.0, 0.0, 0.0), animationDuration);
		PlaylistGrid.BeginAnimation(FrameworkElement.MarginProperty, gridAnimation);
		Cursor = System.Windows.Input.Cursors.Arrow;
		NotificationMessage = ResourceStrings.atv(1330185358);
		TogglePlaylist = true;
	}

	private void OnPlaylistButtonClick(object @object, RoutedEventArgs routedEventArgs)
	{
		ShowPlaylist();
	}

	/// <summary>
	/// Flips the saved clock flag and shows or hides the clock to match. The clock is seeded with
	/// the current time before clockTimer starts, so it shows the right time before the first tick.
	/// </summary>
	private void ToggleDigitalClock(object @object, RoutedEventArgs routedEventArgs)
	{
		AppConfig.PlayerSettings.Instance.IsDigitalClock = !AppConfig.PlayerSettings.Instance.IsDigitalClock;
		if (AppConfig.PlayerSettings.Instance.IsDigitalClock)
		{
			// While recording, the busy indicator and schedule text move 40 px down to clear the
			// clock. The else branch below restores them.
			if (RecordMenu.IsChecked)
			{
				BusyIndicator.Margin = new Thickness(0.0, 95.0, 30.0, 0.0);
				ScheduleText.Margin = new Thickness(0.0, 160.0, 30.0, 0.0);
			}
			DateTime now = DateTime.Now;
			DigitalClock.Hours = now.Hour;
			DigitalClock.Minutes = now.Minute;
			DigitalClock.Seconds = now.Second;
			clockTimer.Start();
			Storyboard storyboard = (Storyboard)FindResource(ResourceStrings.atv(1330184468));
			Storyboard clone = storyboard.Clone();
			clone.Begin(DigitalClock);
		}
		else
		{
			clockTimer.Stop();
			Storyboard storyboard = (Storyboard)FindResource(ResourceStrings.atv(1330216215));
			Storyboard clone = storyboard.Clone();
			clone.Begin(DigitalClock);
			BusyIndicator.Margin = new Thickness(0.0, 55.0, 30.0, 0.0);
			ScheduleText.Margin = new Thickness(0.0, 120.0, 30.0, 0.0);
		}
	}

	/// <summary>
	/// The hidden offset is minus the saved playlist width. Example: width 300 gives 300 - 600 =
	/// -300, moving the grid's right margin 300 px outward. Focus then returns to FocusTarget.
	/// </summary>
	private void HidePlaylist(object @object, RoutedEventArgs routedEventArgs)
	{
		Storyboard storyboard = ((Storyboard)FindResource(ResourceStrings.atv(1330213660))).Clone();
		storyboard.Completed += OnPlaylistHideCompleted;
		storyboard.Begin(PlaylistGrid);
		double hiddenOffset = AppConfig.PlayerSettings.Instance.PlaylistWidth - AppConfig.PlayerSettings.Instance.PlaylistWidth * 2.0;
		ThicknessAnimation animation = new ThicknessAnimation(new Thickness(0.0, 0.0, hiddenOffset, 0.0), animationDuration);
		PlaylistGrid.BeginAnimation(FrameworkElement.MarginProperty, animation);
		NotificationMessage = ResourceStrings.atv(1330185401);
		FocusTarget.Focus();
	}

	/// <summary>
	/// Collapses controls as the width shrinks, each at its own threshold: Previous below 640, Stop
	/// 580, Next 555, Volume 480, Playlist 475, Settings 395 and Subtitle 305. Below 770 the
	/// controls panel gets a right margin of a tenth of the width, so 700 px gives 70.
	/// </summary>
	private void OnSizeChanged(object @object, SizeChangedEventArgs sizeChangedEventArgs)
	{
		double width = sizeChangedEventArgs.NewSize.Width;
		ControlsPanel.Margin = ((!(width < 770.0)) ? new Thickness(0.0, 0.0, 0.0, 10.0) : new Thickness(0.0, 0.0, width / 10.0, 10.0));
		PreviousButton.Visibility = ((!(width < 640.0)) ? Visibility.Visible : Visibility.Collapsed);
		NextButton.Visibility = ((!(width < 555.0)) ? Visibility.Visible : Visibility.Collapsed);
		PlaylistButton.Visibility = ((!(width < 475.0)) ? Visibility.Visible : Visibility.Collapsed);
		SettingsButton.Visibility = ((!(width < 395.0)) ? Visibility.Visible : Visibility.Collapsed);
		SubtitleButton.Visibility = ((!(width < 305.0)) ? Visibility.Visible : Visibility.Collapsed);
		StopButton.Visibility = ((!(width < 580.0)) ? Visibility.Visible : Visibility.Collapsed);
		VolumeSlider.Visibility = ((!(width < 480.0)) ? Visibility.Visible : Visibility.Collapsed);
	}

	~PlayerPage()
	{
		// Runs Cleanup only when the page was not already cleaned up, on the page's own thread,
		// because it touches the page's controls and timers.
		if (!disposed)
		{
			// BeginInvoke queues Cleanup and returns at once, so the finalizer thread does not
			// wait for it.
			Dispatcher.BeginInvoke(new Action(Cleanup));
		}
	}

	/// <summary>
	/// Starts a resize drag. Mouse capture keeps move events coming to the grid even when the
	/// pointer leaves it.
	/// </summary>
	private void OnGridMouseDown(object @object, MouseButtonEventArgs mouseButtonEventArgs)
	{
		if (@object is Grid grid)
		{
			isDragging = true;
			grid.CaptureMouse();
		}
	}

	private void OnGridMouseUp(object @object, MouseButtonEventArgs mouseButtonEventArgs)
	{
		if (@object is Grid grid)
		{
			isDragging = false;
			grid.ReleaseMouseCapture();
		}
	}

	/// <summary>
	/// Sets the window size from the pointer position relative to the window, plus 5 px. Example: a
	/// pointer at (800, 450) gives an 805 by 455 window. A size is applied only when the padded
	/// value exceeds 5, meaning the pointer is right of or below the window's origin.
	/// </summary>
	private void OnGridMouseMove(object @object, MouseEventArgs mouseEventArgs)
	{
		if (!isDragging || !(@object is Grid grid))
		{
			return;
		}
		Point position = mouseEventArgs.GetPosition(AppConfig.ayn());
		double width = position.X;
		double height = position.Y;
		grid.CaptureMouse();
		width += 5.0;
		if (width > 5.0)
		{
			AppConfig.ayn().Width = width;
		}
		height += 5.0;
		if (height > 5.0)
		{
			AppConfig.ayn().Height = height;
		}
	}

	/// <summary>
	/// Adds and removes handlers without a lock. The delegate is rebuilt from a snapshot and
	/// swapped in with CompareExchange, and the loop retries if another thread changed the field in
	/// between.
	/// </summary>
	public event PropertyChangedEventHandler PropertyChanged
	{
		add
		{
			PropertyChangedEventHandler current = propertyChangedHandler;
			PropertyChangedEventHandler previous;
			do
			{
				previous = current;
				PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
				current = Interlocked.CompareExchange(ref propertyChangedHandler, updated, previous);
			}
			while ((object)current != previous);
		}
		remove
		{
			PropertyChangedEventHandler current = propertyChangedHandler;
			PropertyChangedEventHandler previous;
			do
			{
				previous = current;
				PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
				current = Interlocked.CompareExchange(ref propertyChangedHandler, updated, previous);
			}
			while ((object)current != previous);
		}
	}

	/// <summary>
	/// The field is read once through the null-conditional call, so a handler list emptied
	/// concurrently does not cause a null invocation.
	/// </summary>
	protected void OnPropertyChanged(string propertyName)
	{
		propertyChangedHandler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
