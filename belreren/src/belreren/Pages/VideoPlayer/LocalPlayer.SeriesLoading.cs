/*
 * Loads the entries of a series category into the player's series list and fills in their logos.
 * SeriesItemSelected cancels the previous logo pass, shows a wait page and hands a
 * SeriesLoadContext to a thread-pool load. SeriesResultHandler then applies the result on the
 * player: it swaps the list contents, caches them by key and by mode, and loads logos in parallel
 * on the UI dispatcher. The load uses _magCancelToken and the logo pass uses _logoCancelToken, so
 * a new selection stops both. The remaining nested classes carry a single value or owner into a
 * callback for filtering, menus, EPG rows and tab visibility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using libmpv.Extensions;
using belreren.Extensions;
using belreren.Helpers;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;
using belreren.Pages.Other;

namespace belreren.Pages.VideoPlayer
{
    public partial class LocalPlayer : Page, INotifyPropertyChanged
    {
        #region METHODS: SeriesItemSelected
        private async void SeriesItemSelected(string categoryId, string seriesId, string categoryName, int mode)
        {
            SeriesLoadContext context = new SeriesLoadContext();
            context.Owner = this;
            context.CategoryId = categoryId;
            context.Mode = mode;
            context.CategoryName = categoryName;
            context.SeriesId = seriesId;

            if (this._logoCancelToken != null && !this._logoCancelToken.IsCancellationRequested)
            {
                this._logoCancelToken.Cancel(false);
                // The short delay lets work holding the old token see the cancel before its source
                // is disposed below.
                await Task.Delay(100);
                // The field is checked again because other UI code can run during the await and
                // change it; a newer load's live source stays.
                if (this._logoCancelToken != null && this._logoCancelToken.IsCancellationRequested)
                {
                    this._logoCancelToken.Dispose();
                    this._logoCancelToken = null;
                }
            }

            if (this.FilterText.IsNotEmpty())
                this.SearchBoxClear();

            // An empty category only resets the series mode to 1, after the search box is cleared;
            // no wait page or new tokens are made.
            if (context.CategoryId.IsEmpty())
            {
                this._modeSeries = 1;
                return;
            }

            if (!context.CategoryName.IsEmpty())
                this.NotificationMessage = libmpv.Extensions.StringExtensions.FastConcat(new string[] { this._playerCategoryString, LocalizedText.alh(-147275033), context.CategoryName });

            // Both fields are replaced before loading starts, so ApplySeriesResult and
            // ProcessSeriesLogosAsync read the tokens that belong to this load.
            this._magCancelToken = new CancellationTokenSource();
            this._logoCancelToken = new CancellationTokenSource();

            context.WaitPage = new PleaseWait();
            // The wait page's cancel button is wired to the context, so it can stop the load it
            // belongs to.
            context.WaitPage.CancelClick += context.OnCancelClick;
            this.AddPage(context.WaitPage);

            this._seriesCollectionEntry.Clear();

            // Mode 0 is handled as mode 1.
            if (context.Mode == 0)
                context.Mode = 1;

            // Modes 1 and 2 key the cache by the category alone and make it the current series;
            // other modes prefix it. Example: mode 1 with "Drama" gives key "Drama", then mode 3
            // with "Season 1" gives "DramaSeason 1".
            if (context.Mode == 1 || context.Mode == 2)
            {
                context.CacheKey = context.CategoryName;
                this.CurrentSeriesName = context.CategoryName;
            }
            else
            {
                context.CacheKey = this.CurrentSeriesName + context.CategoryName;
            }

            // The token only keeps LoadAsync from starting if it is already cancelled; once the
            // load runs, it must check the token itself.
            await Task.Run(context.LoadAsync, this._magCancelToken.Token);
        }
        #endregion //METHODS: SeriesItemSelected

        #region CLASSES: HidePlaylistHandler
        /// <summary>
        /// Carries the sender so a parameterless callback can raise HidePlaylist_Click with fresh
        /// event arguments.
        /// </summary>
        private sealed class HidePlaylistHandler
        {
            public object sender;
            public LocalPlayer owner;

            internal void HidePlaylistClicked()
            {
                this.owner.HidePlaylist_Click(this.sender, new RoutedEventArgs());
            }
        }
        #endregion //CLASSES: HidePlaylistHandler

        #region CLASSES: TitleFilter
        /// <summary>
        /// Predicate holder that matches entries whose title equals the stored title.
        /// </summary>
        private sealed class TitleFilter
        {
            public string title;

            internal bool MatchesTitle(M3UEntry entry)
            {
                return entry.Title.EqualsFast(this.title);
            }
        }
        #endregion //CLASSES: TitleFilter

        #region CLASSES: SeriesResultHandler
        private sealed class SeriesResultHandler
        {
            public PlaylistData playlist;
            public List<M3UEntry> entries;
            public bool hasEntries;
            public SeriesLoadContext context;

            /// <summary>
            /// Puts a finished series load on screen and caches it; every branch ends by closing
            /// the wait page and showing the playlist panel.
            /// </summary>
            internal void ApplySeriesResult()
            {
                LocalPlayer owner = this.context.Owner;

                if (this.playlist?.Entry != null && this.playlist.Entry.Count > 0)
                {
                    // Only a List<M3UEntry> is applied; any other list type, like an empty result,
                    // resets the mode to 1.
                    List<M3UEntry> list = this.playlist.Entry as List<M3UEntry>;
                    if (list != null && list.Count > 0)
                    {
                        owner._seriesCollectionEntry.ReplaceRange(list, owner._magCancelToken.Token);
                        if (owner.SeriesTabItem.IsSelected)
                            owner.AnimationTabItem(owner.SeriesDataGrid);

                        // A cancelled load still shows its rows but is not cached.
                        if (owner._magCancelToken != null && !owner._magCancelToken.IsCancellationRequested)
                        {
                            // An existing key is overwritten only when entries is null or empty,
                            // so a non-empty entries keeps the stored list.
                            if (!owner._seriesDict.ContainsKey(this.context.CacheKey))
                                owner._seriesDict.Add(this.context.CacheKey, new List<M3UEntry>(list));
                            else if (this.entries == null || this.entries.Count == 0)
                                owner._seriesDict[this.context.CacheKey] = new List<M3UEntry>(list);
                        }

                        // Modes above 1 also keep their own copy under the mode number, replacing
                        // any earlier one.
                        if (owner._modeSeries > 1)
                        {
                            if (!owner._seriesCategoryDict.ContainsKey(owner._modeSeries))
                                owner._seriesCategoryDict.Add(owner._modeSeries, new List<M3UEntry>(list));
                            else
                                owner._seriesCategoryDict[owner._modeSeries] = new List<M3UEntry>(list);
                        }

                        owner.SeriesSourceCollectionView.Refresh();
                        // The view is refreshed before scrolling so the first entry exists as a
                        // row.
                        owner.SeriesDataGrid.ScrollIntoView(list[0]);
                    }
                    else
                    {
                        owner._modeSeries = 1;
                    }
                }
                else
                {
                    owner._modeSeries = 1;
                }

                this.context.WaitPage.IsArcsActive = false;
                owner.RemovePage();
                if (owner.RightPanel.Visibility != Visibility.Visible)
                    owner.ClickTogglePlaylist();
            }

            /// <summary>
            /// Runs up to _threadCount logo loads at once over the current list;
            /// ConfigureAwait(false) keeps the continuation off the UI thread.
            /// </summary>
            internal async Task ProcessSeriesLogosAsync()
            {
                LocalPlayer owner = this.context.Owner;
                // This pass uses the logo token, so the next SeriesItemSelected call cancels it.
                await AsyncEnumerableExtensions.ParallelForEachAsync<M3UEntry>(owner._seriesCollectionEntry, this.LoadSeriesLogo, owner._threadCount, owner._logoCancelToken.Token).ConfigureAwait(false);
            }

            /// <summary>
            /// Each entry gets its own SeriesItemContext, and awaiting the dispatcher call holds
            /// this worker until LoadLogo has run on the UI thread.
            /// </summary>
            internal async Task LoadSeriesLogo(M3UEntry entry, CancellationToken token)
            {
                SeriesItemContext itemContext = new SeriesItemContext() { Handler = this, Entry = entry };
                await DispatcherHelper.InvokeAsyncOnUI(itemContext.LoadLogo);
            }
        }
        #endregion //CLASSES: SeriesResultHandler

        #region CLASSES: AudioTrackMenuBuilder
        private sealed class AudioTrackMenuBuilder
        {
            public string key;
            public LocalPlayer owner;

            /// <summary>
            /// Track keys are menu headers and values are compared with the selected key; tracks
            /// with an empty key get no item. Example: key "2" and track ("English", "2") add a
            /// checked "English" item.
            /// </summary>
            internal void AddAudioTrackItem(KeyValuePair<string, string> track)
            {
                if (!track.Key.IsNotEmpty())
                    return;
                MenuItem menuItem = new MenuItem() { Header = track.Key };
                if (this.key.EqualsFast(track.Value))
                    menuItem.IsChecked = true;
                menuItem.Click += this.owner.AudioTrack_Click;
                this.owner.AudioTrackMenu.Items.Add(menuItem);
            }
        }
        #endregion //CLASSES: AudioTrackMenuBuilder

        #region CLASSES: EpgItemBuilder
        private sealed class EpgItemBuilder
        {
            public M3UEntry entry;
            public LocalPlayer owner;

            /// <summary>
            /// Predicate that matches EPG table rows named like the entry's title.
            /// </summary>
            internal bool MatchesEpgItem(MagEpgDataTableItem item)
            {
                return item.name.EqualsFast(this.entry.Title);
            }

            internal void AddEpgItem(XtreamEpgItems item)
            {
                // Description and title are replaced only when they decode from Base64; otherwise
                // the raw text stays.
                if (item.description.TryGetFromBase64String(out string description))
                {
                    // Decoded text is cut at the first marker, and all of it is kept when the
                    // marker is absent.
                    int index = description.FastIndexOfString(LocalizedText.alh(-147267142));
                    if (index != -1)
                        description = description.UnsafeSubstring(0, index);
                    item.description = description;
                }
                if (item.title.TryGetFromBase64String(out string title))
                    item.title = title;
                // An empty end time falls back to the stop field.
                if (item.end.IsEmpty())
                    item.end = item.stop;

                // Start and end fill both time pairs of the new item.
                this.owner.EpgListItems.Add(new MagEpgItem()
                {
                    name = item.title,
                    descr = item.description,
                    start_timestamp = item.start_timestamp,
                    stop_timestamp = item.stop_timestamp,
                    t_time = item.start,
                    t_time_to = item.end,
                    time = item.start,
                    time_to = item.end
                });
            }
        }
        #endregion //CLASSES: EpgItemBuilder

        #region CLASSES: LiveVodVisibilityToggler
        private sealed class LiveVodVisibilityToggler
        {
            public bool visible;
            public DropContext context;

            internal void UpdateLiveVodTabs()
            {
                // The back-to-live control follows the flag, while the VOD tab is disabled in
                // either case.
                this.context.DroppedFile.Context.Player.BackLiveCategory.Visibility = this.visible ? Visibility.Visible : Visibility.Collapsed;
                this.context.DroppedFile.Context.Player.VodTabItem.IsEnabled = false;
            }
        }
        #endregion //CLASSES: LiveVodVisibilityToggler
    }
}
