/*
 * Handles two jobs for the player page: stepping back one category level on the Live, VOD or
 * Series tab, and filling the EPG time table for a channel. The back handler cancels and disposes
 * the shared `_magCancelToken` before creating a new one, which it passes to the collection
 * reloads. It uses `_modeVod`, `_modeSeries` and `LastEntry` to pick the list level and the item
 * to reselect. The EPG loader keeps a per-entry cache in `_epgDictionary`, keyed by entry id and
 * stamped with the UTC date. It reuses that cache on the same day and otherwise fetches today plus
 * the three previous days.
 */
using System.Security.Policy;
using libmpv.Collections;
using libmpv.Extensions;
using libmpv.Player;
using libthemes;
using Microsoft.Win32;
using belreren.Helpers;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;
using belreren.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.TextFormatting;
using System.Windows.Shell;
using TextBlock = System.Windows.Controls.TextBlock;

namespace belreren.Pages.VideoPlayer
{
    /// <summary>
    /// Interaction logic for LocalPlayer.xaml
    /// </summary>
    public partial class LocalPlayer : Page, INotifyPropertyChanged
    {
        #region Debounce Search

        /// <summary>
        /// Goes back one category level (the Back* buttons and Backspace). It cancels any pending
        /// list load, leaves the filter, and puts the selected tab's list back to its current
        /// category, then reselects the last chosen item.
        /// </summary>
        async private void BackCategory_Click(object sender, RoutedEventArgs e)
        {

            // A source that was already cancelled skips this block.
            if (_magCancelToken != null && !_magCancelToken.IsCancellationRequested)
            {
                // Passing false lets every registered callback run before any callback exception
                // is rethrown.
                _magCancelToken.Cancel(false);
                // The 100 ms wait lets work using the token see the cancel before the source is
                // disposed. Because this is an await on the UI thread, other handlers can run
                // during it.
                await Task.Delay(100);
                // Checked again because the field may have been cleared or replaced by another
                // call during the delay; another call's live source stays.
                if (_magCancelToken != null && _magCancelToken.IsCancellationRequested)
                {
                    _magCancelToken.Dispose();
                    _magCancelToken = null;
                }
            }

            // The filter is cleared only when there is filter text.
            if (FilterText.IsNotEmpty()) SearchBoxClear();

            if (LiveTabItem.IsSelected)
            {
                AnimationTabItem(LiveDataGrid);
                if (_liveCategory != null && _liveCategory.Count > 0)
                {
                    // Each reload gets its own source, so a later back or load can cancel this
                    // one.
                    _magCancelToken = new CancellationTokenSource();
                    // The copy means that removing hidden groups leaves `_liveCategory` itself
                    // untouched.
                    var resultFilterLive = new List<M3UEntry>(_liveCategory);
                    if (_hideGroups.Count > 0)
                    {
                        // Every entry of each hidden group is removed.
                        foreach (var hideGroup in _hideGroups)
                        {
                            // Entries are dropped when their group matches a hidden group name by
                            // `EqualsFast`.
                            resultFilterLive.RemoveAll(p => p.Group.EqualsFast(hideGroup));
                        }

                    }

                    if (resultFilterLive.Count > 0)
                    {
                        _liveCollectionEntry.ReplaceRange(resultFilterLive, _magCancelToken.Token);
                        // Live has a single level, so its remembered selection is always stored
                        // under key 1.
                        if (LastEntry[UrlTypeEnum.Live].TryGetValue(1, out var entry) && entry != null)
                        {
                            LiveDataGrid.SelectedItem = entry;
                            LiveDataGrid.ScrollIntoView(entry);
                        }
                    }
                    else
                    {
                        // When every entry is hidden, the grid is not replaced and the remembered
                        // selection is discarded.
                        LastEntry[UrlTypeEnum.Live].Clear();
                    }
                }
                else if (LastEntry[UrlTypeEnum.Live].Count > 0)
                {
                    LastEntry[UrlTypeEnum.Live].Clear();
                }
            }
            else if (VodTabItem.IsSelected)
            {
                AnimationTabItem(VodDataGrid);
                if (_vodCategory != null && _vodCategory.Count > 0)
                {
                    // `_modeVod` is the current depth. It goes down one and is clamped at 1, so 2
                    // becomes 1 and 1 becomes 0 and then 1.
                    _modeVod--;
                    if (_modeVod < 1)
                        _modeVod = 1;
                    _magCancelToken = new CancellationTokenSource();
                    // The VOD list is always restored from `_vodCategory`, whatever the new depth
                    // is.
                    _vodCollectionEntry.ReplaceRange(_vodCategory, _magCancelToken.Token);
                    // The selection to restore is looked up by the new depth.
                    if (LastEntry[UrlTypeEnum.Vod].TryGetValue(_modeVod, out var entry) && entry != null)
                    {
                        VodDataGrid.SelectedItem = entry;
                        VodDataGrid.ScrollIntoView(entry);
                    }
                }
                else
                {
                    // With no categories loaded, the depth resets and any remembered VOD
                    // selections are dropped.
                    _modeVod = 1;
                    if (LastEntry[UrlTypeEnum.Vod].Count > 0)
                    {
                        LastEntry[UrlTypeEnum.Vod].Clear();
                    }
                }
            }
            else if (SeriesTabItem.IsSelected)
            {
                if (_seriesCategoryDict.Count > 0)
                {
                    // Worked example: from level 3 the level becomes 2, and list 2 is shown if it
                    // is stored and non-empty. From level 2 it becomes 1, which fails the `> 1`
                    // test and falls to the else branch.
                    _modeSeries--;
                    _magCancelToken = new CancellationTokenSource();
                    if (_modeSeries > 1 && _seriesCategoryDict.TryGetValue(_modeSeries, out var series) &&
                        series != null && series.Count > 0)
                    {
                        AnimationTabItem(SeriesDataGrid);
                        _seriesCollectionEntry.ReplaceRange(series, _magCancelToken.Token);
                    }
                    else
                    {
                        // The else branch covers level 1 or below and missing or empty lists, and
                        // it shows level 1.
                        _modeSeries = 1;
                        AnimationTabItem(SeriesDataGrid);
                        _seriesCollectionEntry.ReplaceRange(_seriesCategoryDict[_modeSeries], _magCancelToken.Token);
                    }

                    // The remembered selection is looked up under the level that was actually
                    // shown.
                    if (LastEntry[UrlTypeEnum.Series].TryGetValue(_modeSeries, out var entry) && entry != null)
                    {
                        SeriesDataGrid.SelectedItem = entry;
                        SeriesDataGrid.ScrollIntoView(entry);
                    }
                }
                else
                {
                    if (LastEntry[UrlTypeEnum.Series].Count > 0)
                    {
                        LastEntry[UrlTypeEnum.Series].Clear();
                    }

                    // With no series data, the grid is emptied and the level reset, so a later
                    // back starts from level 1.
                    _seriesCollectionEntry.Clear();
                    _modeSeries = 1;
                }
            }
        }

        #endregion

        #region Load epgInfo

        /// <summary>
        /// Sets the view's day tables and the visibility and names of the three past days. Because
        /// this method is async void, the empty catch is the only place its exceptions are handled.
        /// </summary>
        async private void UpdateEpgTimeTable(M3UEntry entry, CancellationToken token)
        {
            try
            {
                // Dates are formatted in UTC, so a cached table counts as current only until the
                // UTC day changes.
                var now = DateTime.UtcNow;
                var nowDateString = now.ToString("yyyy-MM-dd");

                if (_epgDictionary.TryGetValue(entry.Id, out var epg))
                {
                    // A cache hit needs the stored date to equal today's UTC date. Otherwise
                    // everything is fetched again.
                    if (epg.Key.EqualsFast(nowDateString))
                    {
                        // The view gets a copy built from the cached dictionary.
                        EpgTimeTableView.EpgData = new SafeDictionary<string, List<MagEpgDataTableItem>>(epg.Value);

                        EpgTimeTableView.YesterdayVisibility =
                            epg.Value.ContainsKey("yesterday") ? Visibility.Visible : Visibility.Collapsed;

                        if (epg.Value.ContainsKey("after_yesterday"))
                        {
                            // The day labels are recomputed from the current time rather than
                            // being stored in the cache.
                            var dayName = now.AddDays(-2).ToString("yyyy-MM-dd");
                            EpgTimeTableView.AfterYesterdayName = dayName;
                            EpgTimeTableView.AfterYesterdayVisibility = Visibility.Visible;
                        }
                        else
                        {
                            EpgTimeTableView.AfterYesterdayVisibility = Visibility.Collapsed;
                            EpgTimeTableView.AfterYesterdayName = string.Empty;
                        }

                        if (epg.Value.ContainsKey("old_yesterday"))
                        {
                            var dayName = now.AddDays(-3).ToString("yyyy-MM-dd");
                            EpgTimeTableView.OldYesterdayName = dayName;
                            EpgTimeTableView.OldYesterdayVisibility = Visibility.Visible;
                        }
                        else
                        {
                            EpgTimeTableView.OldYesterdayVisibility = Visibility.Collapsed;
                            EpgTimeTableView.OldYesterdayName = string.Empty;
                        }

                        return;
                    }
                }

                // The capacity of 4 matches the four possible keys: today, yesterday,
                // after_yesterday and old_yesterday.
                SafeDictionary<string, List<MagEpgDataTableItem>> result = new SafeDictionary<string, List<MagEpgDataTableItem>>(4);

                // The four days are fetched one after another, each awaited with the same token.
                // Any exception, including one from cancellation, ends in the empty catch. The
                // view is then left partly updated and the cache is unchanged.
                var datatableToday = await MagClient.GetInstance().LoadEpgTableAsync(entry.Id, nowDateString, token);

                if (datatableToday != null && datatableToday.Count > 0)
                {
                    // Today's table is added only when it is non-null and non-empty. No visibility
                    // flag depends on it.
                    result.Add("today", datatableToday);
                }

                // Yesterday
                {
                    // Yesterday is one UTC day back. Only its visibility is set, not a label.
                    var dateString = now.AddDays(-1).ToString("yyyy-MM-dd");
                    var datatableYesterday = await MagClient.GetInstance().LoadEpgTableAsync(entry.Id, dateString, token);
                    if (datatableYesterday != null && datatableYesterday.Count > 0)
                    {
                        result.Add("yesterday", datatableYesterday);
                        EpgTimeTableView.YesterdayVisibility = Visibility.Visible;
                    }
                    else
                    {
                        EpgTimeTableView.YesterdayVisibility = Visibility.Collapsed;
                    }
                }

                // After Yesterday
                {
                    // Two days back. The date string is also used as the visible label.
                    var dateString = now.AddDays(-2).ToString("yyyy-MM-dd");
                    var datatableAfterYesterday = await MagClient.GetInstance().LoadEpgTableAsync(entry.Id, dateString, token);

                    if (datatableAfterYesterday != null && datatableAfterYesterday.Count > 0)
                    {
                        EpgTimeTableView.AfterYesterdayName = dateString;
                        result.Add("after_yesterday", datatableAfterYesterday);
                        EpgTimeTableView.AfterYesterdayVisibility = Visibility.Visible;
                    }
                    else
                    {
                        EpgTimeTableView.AfterYesterdayName = string.Empty;
                        EpgTimeTableView.AfterYesterdayVisibility = Visibility.Collapsed;
                    }
                }

                // Old Yesterday
                {
                    // Three days back, handled the same way as the two-day case.
                    var dateString = now.AddDays(-3).ToString("yyyy-MM-dd");
                    var datatableOldYesterday = await MagClient.GetInstance().LoadEpgTableAsync(entry.Id, dateString, token);

                    if (datatableOldYesterday != null && datatableOldYesterday.Count > 0)
                    {
                        EpgTimeTableView.OldYesterdayName = dateString;
                        result.Add("old_yesterday", datatableOldYesterday);
                        EpgTimeTableView.OldYesterdayVisibility = Visibility.Visible;
                    }
                    else
                    {
                        EpgTimeTableView.OldYesterdayName = string.Empty;
                        EpgTimeTableView.OldYesterdayVisibility = Visibility.Collapsed;
                    }
                }

                // The stale entry is removed before storing, so `Add` below does not meet an
                // existing key. If no day returned data, nothing is cached and the next call
                // fetches again.
                if (_epgDictionary.ContainsKey(entry.Id)) _epgDictionary.Remove(entry.Id);

                // When every day is empty, `EpgData` is not replaced, so the view keeps whatever
                // table it showed before.
                if (result.Count > 0)
                {
                    EpgTimeTableView.EpgData = new SafeDictionary<string, List<MagEpgDataTableItem>>(result);
                    // The cache holds `result` itself, while the view got a copy, and it is tagged
                    // with today's UTC date string for the check above.
                    _epgDictionary.Add(entry.Id, new KeyValuePair<string, ISafeDictionary<string, List<MagEpgDataTableItem>>>(nowDateString, result));
                }
            }        
            catch{ }
        }
        #endregion
    }
}
