/*
 * Adds bulk operations to ObservableCollection that rewrite the underlying list directly and then
 * raise one Reset, rather than one event per item. ReplaceRange and AddRange set
 * SuppressNotifications, edit Items, clear the flag, and only then raise their property and Reset
 * events, because the overridden raisers drop events while the flag is set.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;

namespace belreren.Classes {
    public class ObservableCollectionEx<T> : ObservableCollection<T> {
        #region Constructors

        public ObservableCollectionEx() {
        }

        public ObservableCollectionEx(List<T> list)
            : base(list) {
        }

        public ObservableCollectionEx(IEnumerable<T> collection)
            : base(collection) {
        }

        #endregion Constructors



        #region Methods

        /// <summary>
        /// Clears the collection and leaves only item, so [a, b, c] becomes [item], announced by
        /// one Reset.
        /// </summary>
        public void Replace(T item, CancellationToken ct = default(CancellationToken)) { ReplaceRange(new T[] { item }, ct); }

        /// <summary>
        /// Goes through the indexer, so the base class raises a normal Replace event. An index
        /// outside 0..Count-1 throws.
        /// </summary>
        public void ReplaceAt(int index, T item) { this[index] = item; }

        public void ReplaceRange(IEnumerable<T> collection, CancellationToken ct = default(CancellationToken)) {

            // A null collection leaves the contents untouched and raises nothing.
            if (collection == null)
                return;

            SuppressNotifications = true;

            IList<T> items = Items;
            items.Clear();
            // If ct is cancelled partway, the list keeps only the items added so far, and the
            // Reset below still runs.
            using (IEnumerator<T> enumerator = collection.GetEnumerator())
                while (enumerator.MoveNext() && !ct.IsCancellationRequested) {
                    items.Add(enumerator.Current);
                }

            SuppressNotifications = false;

            // Raised after the flag is cleared, because while it is set the overrides discard
            // events rather than queue them.
            OnPropertyChanged(new PropertyChangedEventArgs(_countString));
            OnPropertyChanged(new PropertyChangedEventArgs(_indexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void AddRange(IEnumerable<T> collection) {

            // Added silently, then announced with one Reset, as in ReplaceRange.
            SuppressNotifications = true;

            IList<T> items = Items;
            foreach (T item in collection) {
                items.Add(item);
            }

            SuppressNotifications = false;

            OnPropertyChanged(new PropertyChangedEventArgs(_countString));
            OnPropertyChanged(new PropertyChangedEventArgs(_indexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Exposes the lock object from the base class's explicit ICollection implementation.
        /// </summary>
        public object SyncRoot => ((System.Collections.ICollection)this).SyncRoot;

        /// <summary>
        /// Appends every item, in order, to list without clearing it first. An empty collection
        /// adds nothing.
        /// </summary>
        public void CopyTo(IList<T> list) {
            IList<T> items = Items;
            if (items.Count > 0) {
                using (IEnumerator<T> enumerator = items.GetEnumerator()) {
                    while (enumerator.MoveNext()) {
                        list.Add(enumerator.Current);
                    }
                }
            }
        }
        #endregion Methods

        #region Event Handling

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
            if (!SuppressNotifications)
                base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e) {
            if (!SuppressNotifications)
                base.OnPropertyChanged(e);
        }
        #endregion Event Handling

        #region Fields

        /// <summary>
        /// Set by ReplaceRange and AddRange around their edits. While it is true, both overrides
        /// discard events.
        /// </summary>
        protected volatile bool SuppressNotifications = false;
        /// <summary>
        /// Property names sent with the PropertyChanged events after a bulk edit, read from
        /// LocalizedText.alh.
        /// </summary>
        private readonly string _countString = LocalizedText.alh(-212899173);
        private readonly string _indexerName = LocalizedText.alh(-212899097);
        #endregion Fields
    }
}
