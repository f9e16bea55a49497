/*
 * Turns key presses on the player page into player, playlist and window actions, and hides live
 * groups on request. KeyDownInput ignores keys typed into text or password boxes and pulls
 * keyboard focus back to the page. It then dispatches Ctrl combinations and plain keys through two
 * separate switches, and the Ctrl branch always returns before plain keys are checked. Most
 * actions go through the page's existing click handlers or set `_player` properties directly. The
 * changed value is then echoed through NotificationMessage. HideSelectedLiveGroup changes the live
 * list and the hidden-group set in memory first, and only then saves them in the background.
 */
using libmpv.Extensions;
using libthemes.Controls;
using belreren.Language;
using belreren.M3U.Models;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace belreren.Pages.VideoPlayer
{
	public partial class LocalPlayer : Page, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Removes the current live entry from the list and records its title as hidden. It never
		/// removes the last remaining entry: with a count of 1, or with nothing selected, it
		/// returns without changing anything.
		/// </summary>
		private async void HideSelectedLiveGroup()
		{
			M3UEntry selectedEntry = this.LiveSourceCollectionView.CurrentItem as M3UEntry;
			if (selectedEntry == null || this._liveCollectionEntry.Count <= 1)
			{
				return;
			}
			this._liveCollectionEntry.Remove(selectedEntry);
			// After the removal, every remaining entry is passed to SetEntryIndex with a starting
			// value of 1, so the numbering stays continuous.
			AsyncEnumerableExtensions.ForEachEnumerable<M3UEntry>(this._liveCollectionEntry, LocalPlayer.SetEntryIndex, 1, default(CancellationToken));
			this._hideGroups.Add(selectedEntry.Title);
			try
			{
				// Saving runs on the thread pool so the UI thread is not blocked. A failed save is
				// only written to the console, and the entry stays removed in memory.
				await Task.Run(() => this.SaveHiddenGroupsAsync());
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
			}
			if (this.LiveDataGrid.ContextMenu != null)
			{
				// Shows the fifth context-menu item now that a hidden group exists. If the menu
				// has fewer items or a different type at that index, the exception is logged and
				// ignored.
				try
				{
					((MenuItem)this.LiveDataGrid.ContextMenu.Items[4]).Visibility = Visibility.Visible;
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex);
				}
			}
		}

		/// <summary>
		/// Handles keys for the page. Typing in text and password fields is left alone so that
		/// letters and digits reach those fields instead of triggering shortcuts.
		/// </summary>
		public async void KeyDownInput(object sender, KeyEventArgs e)
		{
			if (e.OriginalSource is TextBox || e.OriginalSource is MaskedPasswordBox)
			{
				return;
			}
			try
			{
				// Makes the page its own focus scope and focuses it, so later key presses come to
				// the page. Any failure here is swallowed and key handling goes on.
				FocusManager.SetIsFocusScope(this, true);
				FocusManager.SetFocusedElement(this, this);
			}
			catch
			{
			}
			// Any key held with Control is handled only here. An unlisted Ctrl key is neither
			// passed to the plain-key switch nor marked handled.
			if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) != ModifierKeys.None)
			{
				switch (e.Key)
				{
				case Key.A:
					// Shortcuts that mirror menu items check the item's IsEnabled state, so a key
					// cannot do what the menu currently disallows. The key is still marked handled
					// either way.
					if (this.VideoTrackMenu.IsEnabled)
					{
						this.CycleAspectRatio_Click(null, new RoutedEventArgs());
					}
					e.Handled = true;
					break;
				case Key.C:
					if (this.ItemCopyToClipboard.IsEnabled)
					{
						this.CopyToClipboard_Click(null, new RoutedEventArgs());
					}
					e.Handled = true;
					break;
				case Key.B:
					this.BackAccounts_Click(null, new RoutedEventArgs());
					e.Handled = true;
					break;
				case Key.O:
					this.OpenFile_Click(null, new RoutedEventArgs());
					e.Handled = true;
					break;
				case Key.U:
					this.OpenClipboard_Click(null, new RoutedEventArgs());
					e.Handled = true;
					break;
				case Key.S:
					this.OnOpenSubtitleClick(null, new RoutedEventArgs());
					e.Handled = true;
					break;
				case Key.K:
					this.InfoKeyboardControl_Click(null, new RoutedEventArgs());
					e.Handled = true;
					break;
				case Key.D:
					this.SubDownload_Click(null, new RoutedEventArgs());
					e.Handled = true;
					break;
				case Key.F:
					// Toggles the favourite flag of the current row in whichever tab is active,
					// Live or Favorites. Other tabs, empty grids or no current item do nothing.
					if (this.LiveTabItem.IsSelected)
					{
						if (this.LiveDataGrid.Items.Count > 0)
						{
							M3UEntry liveEntry = this.LiveSourceCollectionView.CurrentItem as M3UEntry;
							if (liveEntry != null)
							{
								this.FavoriteClick(liveEntry);
							}
						}
					}
					else if (this.FavoriteTabItem.IsSelected && this.FavoriteDataGrid.Items.Count > 0)
					{
						M3UEntry favoriteEntry = this.FavoriteSourceCollectionView.CurrentItem as M3UEntry;
						if (favoriteEntry != null)
						{
							this.FavoriteClick(favoriteEntry);
						}
					}
					e.Handled = true;
					break;
				case Key.Z:
					if (this.VideoTrackMenu.IsEnabled && this._player.IsMediaLoaded)
					{
						// Ctrl+Z lowers zoom by 0.01, the mirror of plain Z. For example, 0.00
						// shows "0.00" and then "-0.01".
						this._videoZoom -= 0.01;
						this._player.VideoZoom = this._videoZoom;
						this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[] { this._playerVideoZoom, ": ", string.Format("{0:f}", this._videoZoom) });
					}
					e.Handled = true;
					break;
				case Key.Add:
					// The bound check happens before the one-point step, so the font size stays
					// within 0 to 100. At 100, Ctrl+Add does nothing.
					if (this._player.IsMediaLoaded && this._player.SubFontSize < 100)
					{
						this._player.SubFontSize = this._player.SubFontSize + 1;
						this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[] { this._playerSubtitleFontSizeString, ": ", this._player.SubFontSize.ToString() });
					}
					e.Handled = true;
					break;
				case Key.Subtract:
					if (this._player.IsMediaLoaded && this._player.SubFontSize > 0)
					{
						this._player.SubFontSize = this._player.SubFontSize - 1;
						this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[] { this._playerSubtitleFontSizeString, ": ", this._player.SubFontSize.ToString() });
					}
					e.Handled = true;
					break;
				case Key.Up:
					// Ctrl+Up lowers SubPos and Ctrl+Down raises it, each by one and kept within 0
					// to 100 by the check done before the step.
					if (this._player.IsMediaLoaded && this._player.SubPos > 0)
					{
						this._player.SubPos--;
						this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[] { this._playerSubtitlePositionString, ": ", this._player.SubPos.ToString() });
					}
					e.Handled = true;
					break;
				case Key.Down:
					if (this._player.IsMediaLoaded && this._player.SubPos < 100)
					{
						this._player.SubPos++;
						this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[] { this._playerSubtitlePositionString, ": ", this._player.SubPos.ToString() });
					}
					e.Handled = true;
					break;
				case Key.OemPeriod:
					if (this._player.IsMediaLoaded)
					{
						// Ctrl+Period shifts subtitle delay by +0.1 and Ctrl+Comma by -0.1. The
						// value is shown with InvariantCulture so the decimal separator is always
						// a dot.
						this._player.SubDelay += 0.1;
						this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[] { this._playerSubtitleDelayString, this._player.SubDelay.ToString(CultureInfo.InvariantCulture), "" });
					}
					e.Handled = true;
					break;
				case Key.OemComma:
					if (this._player.IsMediaLoaded)
					{
						this._player.SubDelay -= 0.1;
						this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[] { this._playerSubtitleDelayString, this._player.SubDelay.ToString(CultureInfo.InvariantCulture), "" });
					}
					e.Handled = true;
					break;
				}
				return;
			}
			// Keys pressed without Control. Several keys here, such as Add, Z and Period, mean
			// something different from their Ctrl forms in the switch above.
			switch (e.Key)
			{
			case Key.Return:
				this.PlaySelectedCurrent();
				e.Handled = true;
				break;
			case Key.Space:
				this.TogglePlay_Click(sender, new RoutedEventArgs());
				e.Handled = true;
				break;
			case Key.Escape:
				// Escape only leaves a non-normal screen state. In normal state it does nothing,
				// yet it is still marked handled.
				if (this._screenState != ScreenState.Normal)
				{
					this.ToggleFullscreen();
				}
				e.Handled = true;
				break;
			case Key.A:
				this.UserInfoButton_Click(sender, new RoutedEventArgs());
				e.Handled = true;
				break;
			case Key.C:
				this.DigitalClockButton_Click(null, new RoutedEventArgs());
				e.Handled = true;
				break;
			case Key.D:
				this.Deinterlace_Click(null, new RoutedEventArgs());
				e.Handled = true;
				break;
			case Key.E:
				if (this.EpgButton.Visibility != Visibility.Collapsed)
				{
					this.EpgButton_Click(null, new RoutedEventArgs());
				}
				e.Handled = true;
				break;
			case Key.R:
				this.RecallPlay_Click(null, new RoutedEventArgs());
				e.Handled = true;
				break;
			case Key.Add:
				// Volume moves in steps of 5; VolumePlayer clamps the result to 0 to MaxVolume, so
				// 100 at a cap of 100 stays 100.
				if (this.VolumePlayer <= this.MaxVolume)
				{
					this.VolumePlayer += VolumePosInc;
				}
				e.Handled = true;
				break;
			case Key.Subtract:
				// Volume goes down by VolumePosInc as long as it is not below zero.
				if (this.VolumePlayer >= 0.0)
				{
					this.VolumePlayer -= VolumePosInc;
				}
				e.Handled = true;
				break;
			case Key.S:
				// Stop first returns the window to normal screen state if needed, then stops
				// playback.
				if (this._screenState != ScreenState.Normal)
				{
					this.ToggleFullscreen();
				}
				this.StopButton_Click(sender, new RoutedEventArgs());
				e.Handled = true;
				break;
			case Key.F:
				this.ToggleFullscreen();
				e.Handled = true;
				break;
			case Key.M:
				this.ToggleMute_Click(sender, new RoutedEventArgs());
				e.Handled = true;
				break;
			case Key.P:
				this.AlwaysTopIcon_Click(sender, new RoutedEventArgs());
				e.Handled = true;
				break;
			case Key.L:
				this.ClickTogglePlaylist();
				e.Handled = true;
				break;
			case Key.X:
				if (this._player.IsMediaLoaded)
				{
					// X sets the zoom back to exactly 0.0. Both the `_videoZoom` field and the
					// player property are updated so that later Z or Ctrl+Z steps start from zero.
					this._videoZoom = 0.0;
					this._player.VideoZoom = this._videoZoom;
					this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[] { this._playerVideoZoom, " reset to 0.00" });
				}
				e.Handled = true;
				break;
			case Key.Z:
				if (this._player.IsMediaLoaded)
				{
					this._videoZoom += 0.01;
					this._player.VideoZoom = this._videoZoom;
					this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[]
					{
						this._playerVideoZoom,
						": ",
						string.Format("{0:f}", this._videoZoom)
					});
				}
				e.Handled = true;
				break;
			case Key.D1:
				if (this._player.IsMediaLoaded)
				{
					// Digit pairs adjust one video setting: 1/2 contrast, 3/4 brightness, 5/6
					// saturation, 7/8 hue. Each press changes the player value by one and copies
					// it into ConfigMng.Instance so the setting is kept. The message shows the
					// stored value with two decimals; contrast raised from 2 shows "3.00".
					this._player.Contrast += 1L;
					AppSettings.ConfigMng.Instance.Contrast = this._player.Contrast;
					this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[]
					{
						this._equalizerContrastString,
						": ",
						string.Format("{0:0.00}", AppSettings.ConfigMng.Instance.Contrast)
					});
				}
				e.Handled = true;
				break;
			case Key.D2:
				if (this._player.IsMediaLoaded)
				{
					this._player.Contrast -= 1L;
					AppSettings.ConfigMng.Instance.Contrast = this._player.Contrast;
					this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[]
					{
						this._equalizerContrastString,
						": ",
						string.Format("{0:0.00}", AppSettings.ConfigMng.Instance.Contrast)
					});
				}
				e.Handled = true;
				break;
			case Key.D3:
				if (this._player.IsMediaLoaded)
				{
					this._player.Brightness += 1L;
					AppSettings.ConfigMng.Instance.Brightness = this._player.Brightness;
					this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[]
					{
						this._equalizerBrightnessString,
						": ",
						string.Format("{0:0.00}", AppSettings.ConfigMng.Instance.Brightness)
					});
				}
				e.Handled = true;
				break;
			case Key.D4:
				if (this._player.IsMediaLoaded)
				{
					this._player.Brightness -= 1L;
					AppSettings.ConfigMng.Instance.Brightness = this._player.Brightness;
					this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[]
					{
						this._equalizerBrightnessString,
						": ",
						string.Format("{0:0.00}", AppSettings.ConfigMng.Instance.Brightness)
					});
				}
				e.Handled = true;
				break;
			case Key.D5:
				if (this._player.IsMediaLoaded)
				{
					this._player.Saturation += 1L;
					AppSettings.ConfigMng.Instance.Saturation = this._player.Saturation;
					this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[]
					{
						this._equalizerSaturationString,
						": ",
						string.Format("{0:0.00}", AppSettings.ConfigMng.Instance.Saturation)
					});
				}
				e.Handled = true;
				break;
			case Key.D6:
				if (this._player.IsMediaLoaded)
				{
					this._player.Saturation -= 1L;
					AppSettings.ConfigMng.Instance.Saturation = this._player.Saturation;
					this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[]
					{
						this._equalizerSaturationString,
						": ",
						string.Format("{0:0.00}", AppSettings.ConfigMng.Instance.Saturation)
					});
				}
				e.Handled = true;
				break;
			case Key.D7:
				if (this._player.IsMediaLoaded)
				{
					this._player.Hue += 1L;
					AppSettings.ConfigMng.Instance.Hue = this._player.Hue;
					this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[]
					{
						this._equalizerHueString,
						": ",
						string.Format("{0:0.00}", AppSettings.ConfigMng.Instance.Hue)
					});
				}
				e.Handled = true;
				break;
			case Key.D8:
				if (this._player.IsMediaLoaded)
				{
					this._player.Hue -= 1L;
					AppSettings.ConfigMng.Instance.Hue = this._player.Hue;
					this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[]
					{
						this._equalizerHueString,
						": ",
						string.Format("{0:0.00}", AppSettings.ConfigMng.Instance.Hue)
					});
				}
				e.Handled = true;
				break;
			case Key.D9:
				// Unlike the digit steps, the reset only checks that `_player` exists, not that
				// media is loaded. Each of the four filters is zeroed on the player and in the
				// config.
				if (this._player != null)
				{
					this._player.Contrast = 0L;
					AppSettings.ConfigMng.Instance.Contrast = 0.0;
					this._player.Brightness = 0L;
					AppSettings.ConfigMng.Instance.Brightness = 0.0;
					this._player.Saturation = 0L;
					AppSettings.ConfigMng.Instance.Saturation = 0.0;
					this._player.Hue = 0L;
					AppSettings.ConfigMng.Instance.Hue = 0.0;
					this.NotificationMessage = this._playerResetVideoFiltersString;
				}
				e.Handled = true;
				break;
			case Key.F1:
				// F1 to F4 pick Live, VOD, Series or Favorites. A tab is selected only if it is
				// not already active and its collection has entries, and the other three tabs are
				// cleared explicitly.
				if (!this.LiveTabItem.IsSelected && this._liveCollectionEntry.Count > 0)
				{
					this.LiveTabItem.IsSelected = true;
					this.VodTabItem.IsSelected = false;
					this.SeriesTabItem.IsSelected = false;
					this.FavoriteTabItem.IsSelected = false;
				}
				e.Handled = true;
				break;
			case Key.F2:
				if (!this.VodTabItem.IsSelected && this._vodCollectionEntry.Count > 0)
				{
					this.VodTabItem.IsSelected = true;
					this.LiveTabItem.IsSelected = false;
					this.SeriesTabItem.IsSelected = false;
					this.FavoriteTabItem.IsSelected = false;
				}
				e.Handled = true;
				break;
			case Key.F3:
				if (!this.SeriesTabItem.IsSelected && this._seriesCollectionEntry.Count > 0)
				{
					this.SeriesTabItem.IsSelected = true;
					this.LiveTabItem.IsSelected = false;
					this.VodTabItem.IsSelected = false;
					this.FavoriteTabItem.IsSelected = false;
				}
				e.Handled = true;
				break;
			case Key.F4:
				if (!this.FavoriteTabItem.IsSelected && this._favoriteCollectionEntry.Count > 0)
				{
					this.FavoriteTabItem.IsSelected = true;
					this.LiveTabItem.IsSelected = false;
					this.VodTabItem.IsSelected = false;
					this.SeriesTabItem.IsSelected = false;
				}
				e.Handled = true;
				break;
			case Key.I:
				this.FileStreamInfo_Click(null, new RoutedEventArgs());
				e.Handled = true;
				break;
			// Page Up and Up both move to the previous list item, and Page Down and Down to the
			// next. With Control held, Up and Down instead move the subtitle position.
			case Key.Prior:
			case Key.Up:
				this.PreviousCurrent(false);
				e.Handled = true;
				break;
			case Key.Next:
			case Key.Down:
				this.MoveCurrent(false);
				e.Handled = true;
				break;
			case Key.Right:
				if (this._player.IsMediaLoaded)
				{
					// Right and Left seek by 5.0 with the second argument false and true, matched
					// by the forward and backward messages. The message is set only after the
					// awaited seek finishes.
					await this._player.SeekAsync(5.0, false);
					this.NotificationMessage = this._playerJumpForwardString;
				}
				e.Handled = true;
				break;
			case Key.Left:
				if (this._player.IsMediaLoaded)
				{
					await this._player.SeekAsync(5.0, true);
					this.NotificationMessage = this._playerJumpBackwardString;
				}
				e.Handled = true;
				break;
			case Key.Back:
				this.BackCategory_Click(sender, new RoutedEventArgs());
				e.Handled = true;
				break;
			case Key.T:
				this.OnTakeScreenshotClick(null, new RoutedEventArgs());
				e.Handled = true;
				break;
			case Key.Oem2:
				if (this._player.IsMediaLoaded)
				{
					// The slash key sets subtitle delay back to 0.0, undoing any number of
					// Ctrl+Period or Ctrl+Comma steps.
					this._player.SubDelay = 0.0;
					this.NotificationMessage = LanguageManager.GetLanguageValue("SubtitleDelayReset");
				}
				e.Handled = true;
				break;
			case Key.OemPeriod:
				if (this._player.IsMediaLoaded)
				{
					// Without Control, Period and Comma set SubSeek to 1 or -1 and leave the delay
					// unchanged.
					this._player.SubSeek = 1;
					this.NotificationMessage = LanguageManager.GetLanguageValue("SubtitleForwardDefault");
				}
				e.Handled = true;
				break;
			case Key.OemComma:
				if (this._player.IsMediaLoaded)
				{
					this._player.SubSeek = -1;
					this.NotificationMessage = LanguageManager.GetLanguageValue("SubtitleBackwardDefault");
				}
				e.Handled = true;
				break;
			}
		}
	}
}
