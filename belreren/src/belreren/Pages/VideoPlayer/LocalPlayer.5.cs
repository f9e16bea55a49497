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
		internal void ccv()
		{
			// With no entries, or entries not held as a List, the on-demand mode falls back to 1
			// and the list is left as it was.
			if (Playlist?.Entry != null && Playlist.Entry.Count > 0)
			{
				if (Playlist.Entry is List<M3UEntry> list)
				{
					Context.cak._vodCollectionEntry.ReplaceRange(list, Context.cak._magCancelToken.Token);
					if (Context.cak.VodTabItem.IsSelected)
					{
						Context.cak.AnimationTabItem(Context.cak.VodDataGrid);
					}
					// The copy is cached under the key only while the token is live, so a
					// cancelled load never fills the cache.
					if (Context.cak._magCancelToken != null && !Context.cak._magCancelToken.IsCancellationRequested)
					{
						if (!Context.cak._vodDict.ContainsKey(Context.cam))
						{
							Context.cak._vodDict.Add(Context.cam, new List<M3UEntry>(list));
						}
						else if (Entries == null || Entries.Count == 0)
						{
							Context.cak._vodDict[Context.cam] = new List<M3UEntry>(list);
						}
					}
					Context.cak.VodSourceCollectionView.Refresh();
					// Safe to index because the count was checked above to be greater than zero.
					Context.cak.VodDataGrid.ScrollIntoView(list[0]);
				}
				else
				{
					Context.cak._modeVod = 1;
				}
			}
			else
			{
				Context.cak._modeVod = 1;
			}
			// These steps run on every path, so the page closes and the playlist panel shows even
			// when nothing was loaded.
			Context.cal.IsArcsActive = false;
			Context.cak.RemovePage();
			if (Context.cak.RightPanel.Visibility != Visibility.Visible)
			{
				Context.cak.ClickTogglePlaylist();
			}
		}
	}

	private class nc
	{
		public string cdf;

		internal void cdg(object item)
		{
			if (item is MenuItem menuItem)
			{
				// Checks only the item whose Uid matches and unchecks the rest, keeping one entry
				// marked.
				menuItem.IsChecked = menuItem.Uid.EqualsFast(cdf);
			}
		}
	}

	private sealed class ChosenFile
	{
		public string cdh;

		public string cdi;

		public FileDropContext2 cdj;

		internal bool cdk(string el)
		{
			return el.EqualsFast(cdi);
		}
	}

	private class ne
	{
		public string cdl;

		internal bool cdm(object el)
		{
			if (el is MenuItem menuItem)
			{
				// Compares the header's text form, so headers that are not strings match by their
				// ToString result.
				return menuItem.Header.ToString().EqualsFast(cdl);
			}
			return false;
		}
	}
}
