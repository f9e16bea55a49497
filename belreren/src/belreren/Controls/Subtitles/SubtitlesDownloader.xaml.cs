using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using libmpv.Collections;
using libmpv.Extensions;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using libmpv.OSDB;
using libmpv.OSDB.Helpers;
using libmpv.OSDB.Models;
using belreren.Classes;
using belreren.Language;

namespace belreren.Controls.Subtitles
{
    /// <summary>
    /// Interaction logic for SubtitlesDownloader.xaml
    /// </summary>
    public partial class SubtitlesDownloader : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Bubbling routed event raised when the close glyph is clicked, so an ancestor can hide
        /// the panel without holding a reference to this control.
        /// </summary>
        public static readonly RoutedEvent CancelSubDownloaderClickEvent = EventManager.RegisterRoutedEvent(
            "CancelSubDownloaderClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SubtitlesDownloader));

        /// <summary>
        /// Registered under the name DownloadFinished, which the CLR event below exposes; handlers
        /// receive the downloaded file's path through DownloadedSubEventArgs.
        /// </summary>
        public static readonly RoutedEvent OkDownloadedEvent = EventManager.RegisterRoutedEvent(
            "DownloadFinished", RoutingStrategy.Bubble, typeof(DownloadedSubEventHandler), typeof(SubtitlesDownloader));

        private string _subSearchText = string.Empty;
        private string _statusText;
        private ObservableCollectionEx<SubtitleLanguage> _allLanguages;
        private ObservableCollectionEx<SubtitleEntry> _subtitleList;
        private SubtitleLanguage _selectedLanguage;

        /// <summary>
        /// Starts with an empty result list and status line, and fills the language list from
        /// Languages.AllLanguages.
        /// </summary>
        public SubtitlesDownloader()
        {
            InitializeComponent();
            SubtitleList = new ObservableCollectionEx<SubtitleEntry>();
            AllLanguages = new ObservableCollectionEx<SubtitleLanguage>(Languages.AllLanguages);
            StatusText = string.Empty;
        }

        /// <summary>
        /// The clear search command
        /// </summary>
        public IRelayCommand SearchClearCommand => new RelayCommand(SearchClear);
        /// <summary>
        /// The search command
        /// </summary>
        public IRelayCommand<string> SearchCommand => new RelayCommand<string>(Search);

        /// <summary>
        /// Occurs when [cancel sub downloader click].
        /// </summary>
        public event RoutedEventHandler CancelSubDownloaderClick
        {
            add => AddHandler(CancelSubDownloaderClickEvent, value);
            remove => RemoveHandler(CancelSubDownloaderClickEvent, value);
        }

        /// <summary>
        /// Occurs when [download finished].
        /// </summary>
        public event DownloadedSubEventHandler DownloadFinished
        {
            add => AddHandler(OkDownloadedEvent, value);
            remove => RemoveHandler(OkDownloadedEvent, value);
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets all languages.
        /// </summary>
        public ObservableCollectionEx<SubtitleLanguage> AllLanguages
        {
            get => _allLanguages;
            set
            {
                _allLanguages = value;
                OnNotifyPropertyChanged(nameof(AllLanguages));
            }
        }

        /// <summary>
        /// Gets or sets the subtitle list.
        /// </summary>
        public ObservableCollectionEx<SubtitleEntry> SubtitleList
        {
            get => _subtitleList;
            set
            {
                _subtitleList = value;
                OnNotifyPropertyChanged(nameof(SubtitleList));
            }
        }

        /// <summary>
        /// Gets or sets the status text.
        /// </summary>
        public string StatusText
        {
            get => _statusText;
            set
            {
                _statusText = value;
                OnNotifyPropertyChanged(nameof(StatusText));
            }
        }

        /// <summary>
        /// Gets or sets the sub search text.
        /// </summary>
        public string SubSearchText
        {
            get => _subSearchText;
            set
            {
                _subSearchText = value;
                OnNotifyPropertyChanged(nameof(SubSearchText));
            }
        }

        /// <summary>
        /// Gets or sets the selected language.
        /// </summary>
        public SubtitleLanguage SelectedLanguage
        {
            get => _selectedLanguage;
            set
            {
                _selectedLanguage = value;
                OnNotifyPropertyChanged(nameof(SelectedLanguage));
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Searches the clear.
        /// </summary>
        public void SearchClear()
        {
            // Clears only the query box; the result list and status line keep their contents.
            SubSearchText = StringExtensions.Empty;
        }

        /// <summary>
        /// Searches the specified query.
        /// </summary>
        /// <param name="query">The query.</param>
        public async void Search(string query)
        {
            // Empty input is ignored, so Return on a blank box does nothing; the search itself
            // runs on a pool thread.
            if (query.IsNotEmpty())
            {
                await Task.Run(() => ProcessQueryAsync(query));
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Status line rules: a null result is shown as the server possibly being offline, an empty
        /// one as no matches, otherwise the results are listed and the status cleared. Any
        /// exception becomes the status text instead of propagating.
        /// </summary>
        private async void ProcessQueryAsync(string query)
        {
            try
            {
                StatusText = LanguageManager.GetLanguageValue(LanguageKey.Searching);
                // The collection is bound to the ListView, so it is changed only through the UI
                // dispatcher.
                belreren.Helpers.DispatcherHelper.InvokeOnUI(() => SubtitleList.Clear());

                var entries = await SearchSuppliers(query);

                if (entries == null)
                {
                    StatusText = LanguageManager.GetLanguageValue(LanguageKey.ServerMayBeOffline);
                }
                else if (entries.Count == 0)
                {
                    StatusText = LanguageManager.GetLanguageValue(LanguageKey.NoSubtitlesFound);
                }
                else
                {
                    await belreren.Helpers.DispatcherHelper.RunAsyncOnUI(() =>
                    {
                        SubtitleList.AddRange(entries);

                        //Sort out downloadable files
                        // Holds SyncRoot while enumerating, so code that takes the same lock
                        // cannot change the list while each entry fetches its file content.
                        lock (SubtitleList.SyncRoot)
                        {
                            SubtitleList.ForEachEnumerable(x => x.FetchFileContent());
                        }
                    });

                    // Checked again after the UI work, since the cancel button may have cleared
                    // the list in the meantime.
                    StatusText = SubtitleList.Count > 0 ? string.Empty : LanguageManager.GetLanguageValue(LanguageKey.NoSubtitlesFound);
                }
            }
            catch (Exception e)
            {
                StatusText = e.Message;
            }
        }

        /// <summary>
        /// Builds one SubtitleEntry per service result; each entry's DownloadCompleteAction points
        /// back to OnDownloaded so a finished download raises DownloadFinished.
        /// </summary>
        private async Task<List<SubtitleEntry>> SearchSuppliers(string query)
        {
            var entries = new List<SubtitleEntry>();

            var selectedCode = SelectedLanguage?.Code;
            // No selection or the unknown-language placeholder sends an empty code instead of a
            // language filter.
            if (selectedCode.IsEmpty() || selectedCode == LanguageKey.UnknownLanguage)
            {
                selectedCode = StringExtensions.Empty;
            }

            IEnumerable<Subtitle> subtitles;

            // The client lives only for this one query call.
            using (OsdbClient client = new OsdbClient())
            {
                subtitles = await client.SearchSubtitlesFromQueryAsync(selectedCode, query);
            }

            // Null (no answer from the server) is passed on, so the status can say so.
            if (subtitles == null)
            {
                return null;
            }

            // BucketLinks gets its own list copy; Directory joins the same links for display, so
            // two links give "link1, link2".
            subtitles.ForEachEnumerable(subtitle =>
            {
                //Add to list for opensubtitles
                entries.Add(new SubtitleEntry(query)
                {
                    BucketLinks = new List<string>(subtitle.BucketLinks),
                    Directory = string.Join(", ", subtitle.BucketLinks),
                    FileName = subtitle.FileName,
                    LanguageName = subtitle.SubLanguageName,
                    SubtitleUrl = subtitle.DownloadLink,
                    ZipDownloadLink = subtitle.ZipDownloadLink,
                    DownloadCompleteAction = OnDownloaded
                });
            });

            return entries;
        }

        /// <summary>
        /// Handles the PreviewTextInput event of the LanguageComboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs"/> instance containing the event data.</param>
        private void LanguageComboBox_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var box = sender as ComboBox;
            if (box != null)
            {
                // Opens the dropdown as soon as the user types, so matching languages stay visible
                // while editing.
                box.IsDropDownOpen = true;
            }
        }

        private void OnDownloaded(object sender, string filePath)
        {
            //We need to bubble the event to the parent control manually
            RaiseEvent(new DownloadedSubEventArgs(OkDownloadedEvent, filePath));
        }

        private void SubCancelButtonOnClick(object sender, RoutedEventArgs e)
        {
            // Detached first, so an entry whose download finishes later no longer reaches this
            // control.
            SubtitleList.ForEachEnumerable(x => x.DownloadCompleteAction -= OnDownloaded);
            RaiseEvent(new RoutedEventArgs(CancelSubDownloaderClickEvent, this));
            // Cleared after the event is raised, so CancelSubDownloaderClick handlers still see
            // the results.
            SubtitleList.Clear();
        }

        #endregion

        #region property

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged(string propertyName)
        {
            // make a copy to prevent potential race condition
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
