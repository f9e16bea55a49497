using System.Collections.Generic;

namespace libmpv.Collections
{
    /// <summary>A dictionary that can be shared between threads.</summary>
    public interface ISafeDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        /// <summary>Adds the pairs in one step; a key that is already there takes the new value.</summary>
        void AddRange(IEnumerable<KeyValuePair<TKey, TValue>> items);

        /// <summary>The first value in enumeration order, or the default when empty.</summary>
        TValue FirstValue();
    }
}
