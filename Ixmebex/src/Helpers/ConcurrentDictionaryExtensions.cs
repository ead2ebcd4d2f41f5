using System;
using System.Collections.Concurrent;

namespace Ixmebex.Helpers
{
    /// <summary>
    /// Add and Remove for ConcurrentDictionary with IDictionary's meaning.
    /// </summary>
    public static class ConcurrentDictionaryExtensions
    {
        /// <summary>
        /// Adds key with value; throws ArgumentException when key is already there.
        /// </summary>
        public static void Add<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> d, TKey key, TValue value)
        {
            if (!d.TryAdd(key, value))
                throw new ArgumentException("An item with the same key has already been added: " + key);
        }

        /// <summary>
        /// Removes key; false when it was not there.
        /// </summary>
        public static bool Remove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> d, TKey key)
        {
            TValue value;
            return d.TryRemove(key, out value);
        }
    }
}
