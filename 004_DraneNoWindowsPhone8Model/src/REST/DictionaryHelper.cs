/*
 * Adds dictionary extension methods. The Get overloads return a fallback when a key is missing.
 * The GetOrCreate overloads insert a value for a missing key, store it, and return it.
 */
using System.Collections.Generic;
using System;

namespace DraneNo.WindowsPhone8.Model.REST
{
    public static class DictionaryHelper
    {
        public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue fallback)
        {
            // Because of this check, a null key never reaches TryGetValue, which Dictionary would
            // reject with an exception.
            if (ReferenceEquals(key, null))
                return fallback;

            TValue res;
            return dict.TryGetValue(key, out res) ? res : fallback;
        }

        /// <summary>
        /// The selector runs only on a hit, and the fallback is returned as given, without going
        /// through the selector.
        /// </summary>
        public static TResult Get<TKey, TValue, TResult>(this IDictionary<TKey, TValue> dict, TKey key, Func<TValue, TResult> resultSelector, TResult fallback)
        {
            if (ReferenceEquals(key, null))
                return fallback;

            TValue value;
            return dict.TryGetValue(key, out value)
                ? resultSelector(value)
                : fallback;
        }

        public static TValue GetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key)
            where TValue : new()
        {
            // For value types, default(TValue) is not null, so an int key maps to 0. For reference
            // types, default is null, so a fresh new TValue() is created instead.
            return GetOrCreate(dict, key, () =>
                    default(TValue) != null ? default(TValue) : new TValue()
            );
        }

        /// <summary>
        /// The factory is called only when the key is missing. Unlike Get, there is no null-key
        /// guard here.
        /// </summary>
        public static TValue GetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, Func<TValue> defaultValueFactory)
        {
            TValue value;
            if (dict.TryGetValue(key, out value))
                return value;

            value = defaultValueFactory();
            // Storing the value means later calls return this same value instead of creating
            // another.
            dict[key] = value;
            return value;
        }

        /// <summary>
        /// The caller evaluates defaultValue even when the key exists. For reference types, the
        /// same instance is stored and shared.
        /// </summary>
        public static TValue GetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue defaultValue)
        {
            TValue value;
            if (dict.TryGetValue(key, out value))
                return value;

            value = defaultValue;
            dict[key] = value;
            return value;
        }
    }
}
