using System;
using System.Collections.Generic;
using System.Linq;

namespace velneNex.Umbrella.Extensions
{
	public static class EnumerableExtensions
	{
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			foreach (var item in source)
			{
				action(item);
			}
		}

		public static bool None<T>(this IEnumerable<T> source)
		{
			return !source.Any();
		}

		public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
		{
			foreach (var item in items)
			{
				collection.Add(item);
			}
		}

		public static string JoinBy(this IEnumerable<string> source, string separator)
		{
			return string.Join(separator, source);
		}

		/// <summary>
		/// The value under the key; a missing one is made by the factory and stored first.
		/// </summary>
		public static TValue FindOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> factory)
		{
			TValue value;
			if (!dictionary.TryGetValue(key, out value))
			{
				value = factory();
				dictionary[key] = value;
			}
			return value;
		}

		/// <summary>
		/// Copies every entry of the source in, replacing the values of keys already there.
		/// </summary>
		public static void Merge<TKey, TValue>(this IDictionary<TKey, TValue> target, IDictionary<TKey, TValue> source)
		{
			foreach (var pair in source)
			{
				target[pair.Key] = pair.Value;
			}
		}

		/// <summary>
		/// Removes every item that matches.
		/// </summary>
		public static void Remove<T>(this ICollection<T> collection, Func<T, bool> predicate)
		{
			foreach (var item in collection.Where(predicate).ToList())
			{
				collection.Remove(item);
			}
		}

		/// <summary>
		/// The first item that matches; when none does, one made by the factory and added.
		/// </summary>
		public static T FindOrCreate<T>(this ICollection<T> collection, Func<T, bool> predicate, Func<T> factory)
		{
			foreach (var item in collection)
			{
				if (predicate(item))
				{
					return item;
				}
			}
			var created = factory();
			collection.Add(created);
			return created;
		}

		public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
		{
			TValue value;
			return dictionary.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void RemoveKeys<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<TKey> keys)
		{
			foreach (var key in keys)
			{
				dictionary.Remove(key);
			}
		}

		/// <summary>
		/// The source, or an empty sequence for null.
		/// </summary>
		public static IEnumerable<T> Safe<T>(this IEnumerable<T> source)
		{
			return source ?? Enumerable.Empty<T>();
		}

		/// <summary>
		/// The index of the first item equal to the value, or -1.
		/// </summary>
		public static int IndexOf<T>(this IEnumerable<T> source, T value)
		{
			var index = 0;
			foreach (var item in source)
			{
				if (Equals(item, value))
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		public static void AddDistinct<T>(this ICollection<T> collection, T item)
		{
			if (!collection.Contains(item))
			{
				collection.Add(item);
			}
		}

		/// <summary>
		/// The items that are not null.
		/// </summary>
		public static IEnumerable<T> Trim<T>(this IEnumerable<T> source) where T : class
		{
			return source.Where(item => item != null);
		}

		/// <summary>
		/// The items in runs of the given size; the last run may be shorter.
		/// </summary>
		public static IEnumerable<IEnumerable<T>> GroupBy<T>(this IEnumerable<T> source, int size)
		{
			return source.Select((item, index) => new { item, index }).GroupBy(x => x.index / size, x => x.item);
		}

		/// <summary>
		/// Runs the action on each item as it is enumerated.
		/// </summary>
		public static IEnumerable<T> Do<T>(this IEnumerable<T> source, Action<T> action)
		{
			foreach (var item in source)
			{
				action(item);
				yield return item;
			}
		}

		public static bool None<T>(this IEnumerable<T> source, Func<T, bool> predicate)
		{
			return !source.Any(predicate);
		}

		/// <summary>
		/// The items, then the one more.
		/// </summary>
		public static IEnumerable<T> Concat<T>(this IEnumerable<T> source, T item)
		{
			return source.Concat(new[] { item });
		}

		/// <summary>
		/// The chain from the source on: each next one is the selector's result, until null.
		/// </summary>
		public static IEnumerable<T> Flatten<T>(this T source, Func<T, T> next) where T : class
		{
			for (var item = source; item != null; item = next(item))
			{
				yield return item;
			}
		}

		public static EnumerableEqualityPoint Equality(this System.Collections.IEnumerable source)
		{
			return new EnumerableEqualityPoint(source);
		}

		public static void ForEach(this System.Collections.IEnumerable source, Action<object> action)
		{
			foreach (var item in source)
			{
				action(item);
			}
		}

		/// <summary>
		/// The items of one page, pages counted from zero.
		/// </summary>
		public static IEnumerable<T> GetPage<T>(this IEnumerable<T> source, int page, int perPage)
		{
			return source.Skip(page * perPage).Take(perPage);
		}
	}
}
