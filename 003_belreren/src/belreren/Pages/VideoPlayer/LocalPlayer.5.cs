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
	private partial class mz
	{
		internal void ccv()
		{
			// With no entries, or entries not held as a List, the on-demand mode falls back to 1
			// and the list is left as it was.
			if (ccs?.Entry != null && ccs.Entry.Count > 0)
			{
				if (ccs.Entry is List<M3UEntry> list)
				{
					ccu.cak._vodCollectionEntry.ReplaceRange(list, ccu.cak._magCancelToken.Token);
					if (ccu.cak.VodTabItem.IsSelected)
					{
						ccu.cak.AnimationTabItem(ccu.cak.VodDataGrid);
					}
					// The copy is cached under the key only while the token is live, so a
					// cancelled load never fills the cache.
					if (ccu.cak._magCancelToken != null && !ccu.cak._magCancelToken.IsCancellationRequested)
					{
						if (!ccu.cak._vodDict.ContainsKey(ccu.cam))
						{
							ccu.cak._vodDict.Add(ccu.cam, new List<M3UEntry>(list));
						}
						else if (cct == null || cct.Count == 0)
						{
							ccu.cak._vodDict[ccu.cam] = new List<M3UEntry>(list);
						}
					}
					ccu.cak.VodSourceCollectionView.Refresh();
					// Safe to index because the count was checked above to be greater than zero.
					ccu.cak.VodDataGrid.ScrollIntoView(list[0]);
				}
				else
				{
					ccu.cak._modeVod = 1;
				}
			}
			else
			{
				ccu.cak._modeVod = 1;
			}
			// These steps run on every path, so the page closes and the playlist panel shows even
			// when nothing was loaded.
			ccu.cal.IsArcsActive = false;
			ccu.cak.RemovePage();
			if (ccu.cak.RightPanel.Visibility != Visibility.Visible)
			{
				ccu.cak.ClickTogglePlaylist();
			}
		}
	}

	private class na
	{
		public M3UEntry ccw;

		public CancellationToken ccx;

		public ls ccy;

		internal async Task ccz()
		{
			// The logo is fetched only once; a failed download leaves the fallback bitmap, so it
			// is not fetched again.
			if (ccw.Logo == null)
			{
				M3UEntry entry = ccw;
				ImageSource logo = await ccw.LogoUrl.DownloadRemoteImageAsync(ccy.bxn._stbUserAgent, ccx);
				entry.Logo = logo ?? ccy.bxn._notAvailableBitmapLogo;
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

	private class nd
	{
		public string cdh;

		public string cdi;

		public mp cdj;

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
