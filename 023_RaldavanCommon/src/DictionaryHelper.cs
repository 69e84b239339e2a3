/*
 * Extension methods that look up a dictionary key and return a fallback when it is missing, or
 * store a newly made value under a missing key so later lookups of that key return the stored
 * value.
 */
using System;
using System.Collections.Generic;

namespace Raldavan.Common
{
	public static class DictionaryHelper
	{
		public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue fallback)
		{
			// A null key returns the fallback before TryGetValue is reached, since a Dictionary
			// throws on a null key.
			if (key == null)
				return fallback;
			TValue val;
			if (dict.TryGetValue(key, out val))
				return val;
			return fallback;
		}

		public static TResult Get<TKey,TValue,TResult>(this IDictionary<TKey,TValue> dict, TKey key, Func<TValue,TResult> resultSelector, TResult fallback)
		{
			if (key == null)
				return fallback;
			TValue val;
			if (dict.TryGetValue(key, out val))
				return resultSelector(val);
			return fallback;
		}

		public static TValue GetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key) where TValue : new()
		{
			// Value types store their default, e.g. 0 for int; reference types get a fresh
			// instance for each missing key.
			return GetOrCreate(dict, key, () => default(TValue) != null ? default(TValue) : new TValue());
		}

		public static TValue GetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, Func<TValue> defaultValueFactory)
		{
			TValue val;
			if (dict.TryGetValue(key, out val))
				return val;
			val = defaultValueFactory();
			dict[key] = val;
			return val;
		}

		public static TValue GetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue defaultValue)
		{
			TValue val;
			if (dict.TryGetValue(key, out val))
				return val;
			val = defaultValue;
			dict[key] = val;
			return val;
		}
	}
}
