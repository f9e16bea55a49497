/*
 * Small nested helpers for the player page. One applies a loaded video-on-demand list to the grid,
 * the cache and the side panel. The others each hold one captured value (a device name, a file
 * path and extension, or a menu header) and compare items against it with EqualsFast.
 */
using libmpv.Extensions;
using belreren.Extensions;
using belreren.M3U.Models;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
namespace belreren.Pages.VideoPlayer;
public partial class LocalPlayer : Page, INotifyPropertyChanged, IComponentConnector
{
	private sealed partial class PlaylistHolder
	{
		/// <summary>
		/// Whatever the outcome, the wait arcs stop, the page is removed and the right panel is
		/// shown if hidden. A null, empty or non-List entry collection only sets _modeVod to 1
		/// beforehand.
		/// </summary>
		internal void ApplyVodResult()
		{
			if (Playlist?.Entry != null && Playlist.Entry.Count > 0)
			{
				if (Playlist.Entry is List<M3UEntry> list)
				{
					Context.Owner._vodCollectionEntry.ReplaceRange(list, Context.Owner._magCancelToken.Token);
					if (Context.Owner.VodTabItem.IsSelected)
					{
						Context.Owner.AnimationTabItem(Context.Owner.VodDataGrid);
					}
					// A copy is cached only when loading was not cancelled. An existing key is
					// overwritten only when Entries is null or empty.
					if (Context.Owner._magCancelToken != null && !Context.Owner._magCancelToken.IsCancellationRequested)
					{
						if (!Context.Owner._vodDict.ContainsKey(Context.CacheKey))
						{
							Context.Owner._vodDict.Add(Context.CacheKey, new List<M3UEntry>(list));
						}
						else if (Entries == null || Entries.Count == 0)
						{
							Context.Owner._vodDict[Context.CacheKey] = new List<M3UEntry>(list);
						}
					}
					Context.Owner.VodSourceCollectionView.Refresh();
					// The list is known to be non-empty here, so index 0 exists.
					Context.Owner.VodDataGrid.ScrollIntoView(list[0]);
				}
				else
				{
					Context.Owner._modeVod = 1;
				}
			}
			else
			{
				Context.Owner._modeVod = 1;
			}
			Context.WaitPage.IsArcsActive = false;
			Context.Owner.RemovePage();
			if (Context.Owner.RightPanel.Visibility != Visibility.Visible)
			{
				Context.Owner.ClickTogglePlaylist();
			}
		}
	}

	private class AudioDeviceClickContext
	{
		public string DeviceName;

		internal void UpdateChecked(object item)
		{
			if (item is MenuItem menuItem)
			{
				// Checks the menu item whose Uid matches DeviceName and unchecks every other
				// MenuItem. Items that are not MenuItems are left untouched.
				menuItem.IsChecked = menuItem.Uid.EqualsFast(DeviceName);
			}
		}
	}

	private sealed class ChosenFile
	{
		public string FilePath;

		public string Extension;

		public DroppedFilesContext Context;

		internal bool MatchesExtension(string format)
		{
			return format.EqualsFast(Extension);
		}
	}

	private class MenuHeaderFilter
	{
		public string Header;

		/// <summary>
		/// Items that are not MenuItems never match. Otherwise the header's string form is
		/// compared.
		/// </summary>
		internal bool MatchesHeader(object item)
		{
			if (item is MenuItem menuItem)
			{
				return menuItem.Header.ToString().EqualsFast(Header);
			}
			return false;
		}
	}
}
