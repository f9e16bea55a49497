/*
 * Holds a guide keyed by day and the key of the day shown; setting either one points the list at
 * that day's programmes. Each day button sets the key from its Tag, a double-clicked programme is
 * raised through SelectedItem, and the cancel button raises CancelClick. The visibility, name and
 * check properties forward to named controls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using libmpv.Collections;
using belreren.Events;
using belreren.M3U.Xtream.Entities;

namespace belreren.EPGPopup
{
    /// <summary>
    /// A channel's programmes by day (EpgData, keyed "today", "yesterday", "after_yesterday" and
    /// "old_yesterday"); a double-clicked programme is raised as SelectedItem for catch-up.
    /// </summary>
    public partial class EpgTimeTable : UserControl
    {
        /// <summary>
        /// Starts empty, so ShowDay can run before EpgData is ever set.
        /// </summary>
        private SafeDictionary<string, List<MagEpgDataTableItem>> _epgData = new SafeDictionary<string, List<MagEpgDataTableItem>>();
        private string _selectedEpgData = string.Empty;

        public EpgTimeTable()
        {
            InitializeComponent();
        }

        public event EpgDataTableEventHandler SelectedItem;

        public event EventHandler CancelClick;

        public SafeDictionary<string, List<MagEpgDataTableItem>> EpgData
        {
            get { return _epgData; }
            set
            {
                // Null becomes an empty dictionary, so ShowDay's lookup always has a dictionary to
                // search and the list clears.
                _epgData = value ?? new SafeDictionary<string, List<MagEpgDataTableItem>>();
                ShowDay();
            }
        }

        /// <summary>
        /// The key of the day shown.
        /// </summary>
        public string SelectedEpgData
        {
            get { return _selectedEpgData; }
            set
            {
                // Null becomes an empty string, so the key that ShowDay looks up is never null.
                _selectedEpgData = value ?? string.Empty;
                ShowDay();
            }
        }

        public string EpgChannelName
        {
            get { return ChannelNameText.Text; }
            set { ChannelNameText.Text = value; }
        }

        public Visibility LogoVisibility
        {
            get { return LogoChannelView.Visibility; }
            set { LogoChannelView.Visibility = value; }
        }

        public Visibility YesterdayVisibility
        {
            get { return YesterdayButton.Visibility; }
            set { YesterdayButton.Visibility = value; }
        }

        public Visibility AfterYesterdayVisibility
        {
            get { return AfterYesterdayButton.Visibility; }
            set { AfterYesterdayButton.Visibility = value; }
        }

        public Visibility OldYesterdayVisibility
        {
            get { return OldYesterdayButton.Visibility; }
            set { OldYesterdayButton.Visibility = value; }
        }

        public string AfterYesterdayName
        {
            get { return AfterYesterdayButton.Content as string; }
            set { AfterYesterdayButton.Content = value; }
        }

        public string OldYesterdayName
        {
            get { return OldYesterdayButton.Content as string; }
            set { OldYesterdayButton.Content = value; }
        }

        public bool IsCheckedToday
        {
            // The null state of the nullable IsChecked reads as false.
            get { return TodayButton.IsChecked == true; }
            set { TodayButton.IsChecked = value; }
        }

        private void ShowDay()
        {
            // A missing key, such as "old_yesterday" when that day was not loaded, sets the source
            // to null. This empties the list instead of leaving the previous day's programmes.
            ProgrammeList.ItemsSource = _epgData.TryGetValue(_selectedEpgData, out var day) ? day : null;
        }

        private void DayButton_OnChecked(object sender, RoutedEventArgs e)
        {
            // Every day button needs its key as a string Tag, because any other Tag type makes
            // this cast throw.
            SelectedEpgData = (string)((FrameworkElement)sender).Tag;
        }

        private void ProgrammeList_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Does nothing when no programme is selected, for example after a double-click on an
            // empty part of the list.
            if (ProgrammeList.SelectedItem is MagEpgDataTableItem item)
            {
                SelectedItem?.Invoke(this, new EpgDataTableEventArgs(item));
            }
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            CancelClick?.Invoke(this, EventArgs.Empty);
        }
    }
}
