/*
 * Every member takes the lock on _sync before it reaches the inner Dictionary, so each single call
 * is atomic. A check followed by a write, such as ContainsKey then Add, takes the lock twice, and
 * another thread can change the dictionary between the two calls. Null keys throw, as they do in
 * Dictionary.
 */
using System.Collections;
using System.Collections.Generic;

namespace libmpv.Collections
{
    /// <summary>
    /// A Dictionary behind one lock. Enumeration, Keys and Values work on a copy taken under the
    /// lock, so the dictionary can change while a caller walks through it.
    /// </summary>
    public class SafeDictionary<TKey, TValue> : ISafeDictionary<TKey, TValue>
    {
        /// <summary>
        /// Read and written only inside lock(_sync), by every member.
        /// </summary>
        private readonly Dictionary<TKey, TValue> _dictionary;
        /// <summary>
        /// Private, so code outside the class cannot take this lock and hold up its members.
        /// </summary>
        private readonly object _sync = new object();

        public SafeDictionary()
        {
            _dictionary = new Dictionary<TKey, TValue>();
        }

        public SafeDictionary(int capacity)
        {
            _dictionary = new Dictionary<TKey, TValue>(capacity);
        }

        /// <summary>
        /// Copies the pairs when the object is built, so later changes to the source do not show
        /// here.
        /// </summary>
        public SafeDictionary(IDictionary<TKey, TValue> dictionary)
        {
            _dictionary = new Dictionary<TKey, TValue>(dictionary);
        }

        public TValue this[TKey key]
        {
            // A missing key throws KeyNotFoundException; the setter adds the key or overwrites its
            // value.
            get { lock (_sync) return _dictionary[key]; }
            set { lock (_sync) _dictionary[key] = value; }
        }

        /// <summary>
        /// A fresh list on every read; adding to it does not change the dictionary.
        /// </summary>
        public ICollection<TKey> Keys { get { lock (_sync) return new List<TKey>(_dictionary.Keys); } }

        public ICollection<TValue> Values { get { lock (_sync) return new List<TValue>(_dictionary.Values); } }

        public int Count { get { lock (_sync) return _dictionary.Count; } }

        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            lock (_sync) _dictionary.Add(key, value);
        }

        public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        /// <summary>
        /// Later duplicates win: (a,1) then (a,2) leaves a = 2. Other threads wait until the whole
        /// batch is in.
        /// </summary>
        public void AddRange(IEnumerable<KeyValuePair<TKey, TValue>> items)
        {
            lock (_sync)
            {
                foreach (var item in items)
                    _dictionary[item.Key] = item.Value;
            }
        }

        public TValue FirstValue()
        {
            lock (_sync)
            {
                foreach (var item in _dictionary)
                    return item.Value;
            }
            return default;
        }

        public void Clear()
        {
            lock (_sync) _dictionary.Clear();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            // The pair matches only when both the key and the value are equal.
            lock (_sync) return ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).Contains(item);
        }

        public bool ContainsKey(TKey key)
        {
            lock (_sync) return _dictionary.ContainsKey(key);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            lock (_sync) ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).CopyTo(array, arrayIndex);
        }

        public bool Remove(TKey key)
        {
            lock (_sync) return _dictionary.Remove(key);
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            lock (_sync) return ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).Remove(item);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (_sync) return _dictionary.TryGetValue(key, out value);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            List<KeyValuePair<TKey, TValue>> items;
            // Copied under the lock, then enumerated after the lock is released.
            lock (_sync) items = new List<KeyValuePair<TKey, TValue>>(_dictionary);
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
