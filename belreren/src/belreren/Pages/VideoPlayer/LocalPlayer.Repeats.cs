/*
 * Helper classes that each carry state from LocalPlayer and fill its collections, load channel
 * logos, save favorites or switch the live view. A caller sets the public fields (owner,
 * categories or channels) before calling the method that uses them. The loaders that touch
 * controls or owner collections run through DispatcherHelper at Send priority. Category and
 * favorite loading first clears the owner's collection, then refills it item by item through a
 * per-run item context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using libmpv.Extensions;
using belreren.Extensions;
using belreren.Helpers;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;

namespace belreren.Pages.VideoPlayer
{
    /// <summary>
    /// Closures of LocalPlayer that repeat a readable twin in the build (kept out of the build):
    /// LogoFetchContext and LogoLoadContext; CategoryLoadContext and LoadVodCategories;
    /// SeriesCategoryLoader and LoadSeriesCategories; FavoriteLoader and LoadFavorite;
    /// FavoritesSaveContext and WriteFavorites; LiveViewContext and LiveVodVisibilityToggler. Each
    /// still names the owner contexts that no file holds.
    /// </summary>
    public partial class LocalPlayer
    {
	/// <summary>
	/// Fetches a logo only while Entry.Logo is null; a null download result falls back to the owner
	/// player's not-available bitmap, so a finished fetch never leaves the logo null.
	/// </summary>
	private class LogoFetchContext
	{
		public M3UEntry Entry;

		public CancellationToken CancelToken;

		public ls Owner;

		internal async Task LoadLogoAsync()
		{
			if (Entry.Logo == null)
			{
				// The entry is read before the await, so the result goes to that entry even if the
				// Entry field is set to another one during the download.
				M3UEntry entry = Entry;
				ImageSource logo = await Entry.LogoUrl.DownloadRemoteImageAsync(Owner.Player._stbUserAgent, CancelToken);
				entry.Logo = logo ?? Owner.Player._notAvailableBitmapLogo;
			}
		}
	}

		private sealed class CategoryLoadContext
		{
			internal void ScheduleLoad()
			{
				// LoadCategories clears an owner collection and enables a button, so it is posted
				// to the UI thread rather than run on the caller's thread.
				global::belreren.Helpers.DispatcherHelper.InvokeOnUI(this.LoadCategories, global::System.Windows.Threading.DispatcherPriority.Send);
			}

			internal void LoadCategories()
			{
				LocalPlayer.CategoryItemContext itemContext = new LocalPlayer.CategoryItemContext();
				(itemContext.Loader = this).Owner._vodCollectionEntry.Clear();
				itemContext.LogoSize = ConfigMng.Instance.LogoSize;
				itemContext.LogoVisibility = Visibility.Visible;
				// UserPass accounts read Categories as Xtream categories; every other account type
				// reads them as Mag categories, so the list must hold the matching element type.
				if (this.Owner.AccountType == PortalType.UserPass)
				{
					global::libmpv.Extensions.AsyncEnumerableExtensions.ForEachEnumerable<XtreamCategory>(this.Categories, itemContext.AddCategory, 1, default(CancellationToken));
				}
				else
				{
					global::libmpv.Extensions.AsyncEnumerableExtensions.ForEachEnumerable<MagCategory>(this.Categories, itemContext.AddCategory, 1, default(CancellationToken));
				}
				// A copy is stored, so later changes to the collection do not reach _vodCategory;
				// an empty run stores a fresh empty list.
				this.Owner._vodCategory = ((this.Owner._vodCollectionEntry.Count > 0) ? this.Owner._vodCollectionEntry.ToList<M3UEntry>() : new List<M3UEntry>());
				this.Owner.BackVodCategory.IsEnabled = true;
			}

			public LocalPlayer Owner;

			public global::System.Collections.IList Categories;
		}

		private sealed class FavoritesSaveContext
		{
			internal async Task SaveFavoritesAsync()
			{
				// Channels has to be filled through AddChannel first; the file is written under
				// the owner's FlushAccountName.
				await global::belreren.Classes.Database.WriteFavoritesToFileAsync(this.Owner.FlushAccountName, this.Channels);
			}

			/// <summary>
			/// Copies title, URL, logo URL, id, genre and the temporary-link flag from the entry
			/// into a new MagChannel.
			/// </summary>
			internal void AddChannel(M3UEntry c)
			{
				this.Channels.Add(new MagChannel
				{
					name = c.Title,
					cmd = c.Url,
					logo = c.LogoUrl,
					id = c.Id,
					tv_genre_id = c.GenreId,
					use_http_tmp_link = c.UseHttpTmpLink
				});
			}

			public List<MagChannel> Channels;

			public LocalPlayer.FavoritesContext Owner;
		}

		private sealed class LiveViewContext
		{
			internal void ApplyLiveState()
			{
				this.Owner.DroppedFile.Context.Player.BackLiveCategory.Visibility = (this.LiveVisible ? Visibility.Visible : Visibility.Collapsed);
				this.Owner.DroppedFile.Context.Player.VodTabItem.IsEnabled = false;
				this.Owner.DroppedFile.Context.Player.LiveSourceCollectionView.Refresh();
			}

			public bool LiveVisible;

			public LocalPlayer.LiveContext Owner;
		}

        #region CLASSES: FavoriteLoader
        private sealed class FavoriteLoader
        {
            public LocalPlayer owner;
            public IList channels;

            internal async Task RefreshFavoritesAsync()
            {
                // Runs the favorite load on the UI thread at Send priority and awaits the task it
                // returns.
                await DispatcherHelper.InvokeSynchronouslyOnUI<Task>(this.LoadFavoriteListAsync, DispatcherPriority.Send, default(CancellationToken));
            }

            internal async Task LoadFavoriteListAsync()
            {
                LiveCategoryContext context = new LiveCategoryContext();
                context.Loader = this;
                this.owner._favoriteCollectionEntry.Clear();
                context.LogoSize = AppSettings.ConfigMng.Instance.LogoSize;
                // Logos are hidden when logos are off or the account is a plain playlist.
                context.LogoVisibility = !this.owner.IsLogoEnabled || this.owner.AccountType == PortalType.Playlist ? Visibility.Collapsed : Visibility.Visible;
                context.FavoriteVisibility = Visibility.Visible;
                AsyncEnumerableExtensions.ForEachEnumerable<MagChannel>(this.channels, context.AddChannel, 1, default(CancellationToken));

                // The Favorites tab is only ever shown here, never hidden, so an empty list leaves
                // its current visibility.
                if (this.owner._favoriteCollectionEntry.Count > 0)
                    this.owner.FavoriteTabItem.Visibility = Visibility.Visible;
                this.owner.FavoriteSourceCollectionView.Refresh();

                // The list is already refreshed at this point; logos are fetched only when
                // enabled.
                if (!this.owner.IsLogoEnabled)
                    return;

                try
                {
                    // Logos load in parallel, up to the owner's thread count; the empty catch
                    // keeps one failed logo from failing the whole refresh.
                    if (this.owner._favoriteCollectionEntry != null && this.owner._favoriteCollectionEntry.Count > 0)
                        await AsyncEnumerableExtensions.ParallelForEachAsync<M3UEntry>(this.owner._favoriteCollectionEntry, this.LoadLogoAsync, this.owner._threadCount, default(CancellationToken)).ConfigureAwait(false);
                }
                catch
                {
                }
            }

            internal async Task LoadLogoAsync(M3UEntry entry, CancellationToken token)
            {
                // HTTP URLs are downloaded with the owner's user agent, any other value is loaded
                // as a local image; a null result becomes the not-available bitmap.
                if (entry.LogoUrl.IsHttp())
                    entry.Logo = await BitmapExtensions.DownloadRemoteImageAsync(entry.LogoUrl, this.owner._stbUserAgent, token, 0) ?? this.owner._notAvailableBitmapLogo;
                else
                    entry.Logo = await BitmapExtensions.LoadImage(entry.LogoUrl) ?? this.owner._notAvailableBitmapLogo;
            }
        }
        #endregion //CLASSES: FavoriteLoader

        #region CLASSES: SeriesCategoryLoader
        private sealed class SeriesCategoryLoader
        {
            public LocalPlayer owner;
            public IList categories;

            internal void QueueSeriesCategoriesUpdate()
            {
                DispatcherHelper.InvokeOnUI(this.ApplySeriesCategories, DispatcherPriority.Send);
            }

            internal void ApplySeriesCategories()
            {
                SeriesCategoryContext context = new SeriesCategoryContext();
                context.Loader = this;
                this.owner._seriesCollectionEntry.Clear();
                context.LogoSize = AppSettings.ConfigMng.Instance.LogoSize;
                context.LogoVisibility = Visibility.Visible;

                // Same account-type split as the VOD categories: Xtream for UserPass, Mag
                // otherwise.
                if (this.owner.AccountType == PortalType.UserPass)
                    AsyncEnumerableExtensions.ForEachEnumerable<XtreamCategory>(this.categories, context.AddCategory, 1, default(CancellationToken));
                else
                    AsyncEnumerableExtensions.ForEachEnumerable<MagCategory>(this.categories, context.AddCategory, 1, default(CancellationToken));

                // A snapshot is stored under the current _modeSeries key only when the run added
                // categories.
                if (this.owner._seriesCollectionEntry.Count > 0)
                    this.owner._seriesCategoryDict.Add(this.owner._modeSeries, this.owner._seriesCollectionEntry.ToList());

                this.owner.BackSeriesCategory.IsEnabled = true;
            }
        }
        #endregion //CLASSES: SeriesCategoryLoader
    }
}
