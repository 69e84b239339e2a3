/*
 * Extension methods over sequences and collections: single-element lookup, distinct and except
 * driven by delegates or keys, grouping, min and max groups, ordering checks, priority ordering,
 * shuffling, string joining, paging and pairwise tests. Several methods call ToList first, so
 * delegates run over a fixed snapshot and that same list is returned. The keyed Distinct and
 * Except build a LambdaEqualityComparer from the key's Equals and GetHashCode. The choosing
 * Distinct relies on GroupToDictionary to gather the items for each key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Raldavan.Common
{
	public static class LinqHelper
	{
		/// <summary>
		/// When set, GetSingle throws whatever this factory returns for an empty sequence; when
		/// null, Single's own exception is raised instead.
		/// </summary>
		public static Func<Exception> MissingElementExceptionFactory { get; set; }

		public static T GetSingle<T>(this IEnumerable<T> source, bool throwIfMissing)
		{
			var list = source.ToList();
			if (list.Count == 0) {
				if (throwIfMissing) {
					if (MissingElementExceptionFactory != null)
						throw MissingElementExceptionFactory();
					// Single on an empty list throws InvalidOperationException, so this line
					// raises the standard error.
					return list.Single();
				}
				return default(T);
			}
			if (list.Count == 1)
				return list[0];

			throw new InvalidOperationException(); // sequence contains more than one element
		}

		public static IEnumerable<T> Distinct<T>(this IEnumerable<T> source, Func<T, T, bool> equals, Func<T, int> getHashCode)
		{
			return source.Distinct(new LambdaEqualityComparer<T>(equals, getHashCode));
		}

		public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
		{
			// keySelector must not return null, because Equals and GetHashCode are called on its
			// result.
			return source.Distinct(new LambdaEqualityComparer<T>((e1, e2) => keySelector(e1).Equals(keySelector(e2)), e => keySelector(e).GetHashCode()));
		}

		// Returns distinct elements from a sequence by using custom logic to choose which element to keep and which to throw away when the keys match
		public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector, Func<T, T, T> chooseForSameKey)
		{
			// Each key's list keeps source order, so chooseForSameKey folds left to right: items
			// a, b, c sharing a key give choose(choose(a, b), c).
			var map = LinqHelper.GroupToDictionary(source, keySelector);

			foreach (var pair in map) {
				var val = pair.Value[0];

				foreach (var item in pair.Value.Skip(1))
					val = chooseForSameKey(val, item);

				yield return val;
			}
		}

		public static IEnumerable<T> Except<T>(this IEnumerable<T> source, IEnumerable<T> source2, Func<T, T, bool> equals, Func<T, int> getHashCode)
		{
			return source.Except(source2, new LambdaEqualityComparer<T>(equals, getHashCode));
		}

		public static IEnumerable<T> Except<T, TKey>(this IEnumerable<T> source, IEnumerable<T> source2, Func<T, TKey> keySelector)
		{
			return source.Except(source2, new LambdaEqualityComparer<T>((e1, e2) => keySelector(e1).Equals(keySelector(e2)), e => keySelector(e).GetHashCode()));
		}

		public static IEnumerable<T> Flatten<T>(this IEnumerable<IEnumerable<T>> source)
		{
			return source.SelectMany(t => t);
		}

		public static IEnumerable<T> Flatten<T>(this IEnumerable<List<T>> source)
		{
			return source.SelectMany(t => t);
		}

		public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			var list = source.ToList();
			// Every item is acted on when ForEach is called, and callers can enumerate the
			// returned list without running the source again.
			foreach (var item in list)
				action(item);
			return list;
		}

		public static IEnumerable<T> Interleave<T>(this IEnumerable<T> source1, IEnumerable<T> source2)
		{
			// The enumerators advance in turn, and once one runs out the other keeps yielding
			// alone, e.g. [1,2,3] and [a] give 1, a, 2, 3.
			var e1 = source1.GetEnumerator();
			var e2 = source2.GetEnumerator();

			var worked = true;
			while (worked) {
				worked = false;
				if (e1.MoveNext()) {
					yield return e1.Current;
					worked = true;
				}
				if (e2.MoveNext()) {
					yield return e2.Current;
					worked = true;
				}
			}
		}

		public static IEnumerable<T> For<T>(this IEnumerable<T> source, Action<T, int> action)
		{
			var list = source.ToList();
			var i = 0;
			foreach (var item in list) {
				// i is the zero-based position of the item in the source.
				action(item, i);
				i++;
			}
			return list;
		}

		// Returns all the elements from the first group
		public static IEnumerable<T> FirstGroup<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
		{
			// Store the key of the first elt in source. Then go through elts in source and return them as long as the key matches the first one
			var first = source.FirstOrDefault();
			// For reference types, an empty source or a null first element ends the sequence here.
			if (first == null)
				yield break;
			var firstKey = keySelector(first);
			yield return first;

			// Skip(1) enumerates the source again from the start, so the source must yield the
			// same items each time.
			foreach (var item1 in source.Skip(1)) {
				if (EqualityComparer<TKey>.Default.Equals(firstKey, keySelector(item1)))
					yield return item1;
				else
					break;
			}
		}

		public static string Serialize<T>(this IEnumerable<T> source, string delimiter)
		{
			return source.Serialize(delimiter, i => i.ToString());
		}

		public static string Serialize<T, TPart>(this IEnumerable<T> source, string delimiter, Func<T, TPart> partSelector)
		{
			// Each part is prefixed with the delimiter and the leading one is cut off, e.g. [1,2]
			// with ", " builds ", 1, 2" and returns "1, 2".
			if (source.Count() == 0)
				return string.Empty;
			return source
				.Aggregate(new StringBuilder(), (s, i) => s.Append(delimiter).Append(partSelector(i)))
				.ToString()
				.Substring(delimiter.Length);
		}

		public static IEnumerable<T> MinGroup<T,TKey>(this IEnumerable<T> source, Func<T,TKey> keySelector)
		{
			var first = source.FirstOrDefault();
			if (first == null)
				return new List<T>();

			var items = new List<T>();
			var minKey = keySelector(first);
			items.Add(first);

			foreach (var item in source.Skip(1)) {
				var itemKey = keySelector(item);
				// A positive result means the new key is smaller, so the group restarts, and an
				// equal key joins it; e.g. keys 3,1,1,2 give the two items keyed 1.
				var res = Comparer<TKey>.Default.Compare(minKey, itemKey);
				if (res > 0) {
					minKey = itemKey;
					items.Clear();
					items.Add(item);
				}
				else if (res == 0) {
					items.Add(item);
				}
			}

			return items;
		}

		public static IEnumerable<T> MaxGroup<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
		{
			var first = source.FirstOrDefault();
			if (first == null)
				return new List<T>();

			var items = new List<T>();
			var maxKey = keySelector(first);
			items.Add(first);

			foreach (var item in source.Skip(1)) {
				var itemKey = keySelector(item);
				// This mirrors MinGroup: a larger key restarts the group and an equal key joins
				// it.
				var res = Comparer<TKey>.Default.Compare(maxKey, itemKey);
				if (res < 0) {
					maxKey = itemKey;
					items.Clear();
					items.Add(item);
				}
				else if (res == 0) {
					items.Add(item);
				}
			}

			return items;
		}

		public static IOrderedEnumerable<T> OrderByPriority<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector, params TKey[] priorities)
		{
			return source.OrderByPriority(keySelector, true, priorities);
		}

		public static IOrderedEnumerable<T> OrderByPriority<T,TKey>(this IEnumerable<T> source, Func<T,TKey> keySelector, bool orderOthersByKey = true, params TKey[] priorities)
		{
			// Priorities are reversed so the first one listed gets the highest index, and unlisted
			// keys get IndexOf -1; e.g. priorities (A, B) give A 1, B 0 and others -1, so the
			// order is A, B, then the rest.
			var prioList = priorities.Reverse().ToList();
			var ord = source.OrderByDescending(i => prioList.IndexOf(keySelector(i)));

			if (orderOthersByKey) {
				// Items that tie on priority, including all unlisted keys, are ordered by the
				// key's default comparer.
				ord = ord.ThenBy(i => keySelector(i));
			}

			return ord;
		}

		public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> list, Random r)
		{
			var pairs = new List<Tuple<T, int>>();
			foreach (var elt in list) {
				// Each element gets a random sort key, and because OrderBy is stable, equal random
				// keys keep source order.
				pairs.Add(Tuple.Create(elt, r.Next()));
			}
			return pairs.OrderBy(t => t.Item2).Select(t => t.Item1);
		}

		public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> list)
		{
			var pairs = new List<Tuple<T, int>>();
			foreach (var elt in list) {
				// This works like the overload above but draws from RandomHelper.Random.
				pairs.Add(Tuple.Create(elt, RandomHelper.Random.Next()));
			}
			return pairs.OrderBy(t => t.Item2).Select(t => t.Item1);
		}

		public static int Increment<TKey>(this Dictionary<TKey, int> dict, TKey key)
		{
			// Returns the count before the change; a missing key counts as 0, so the first
			// Increment stores 1 and returns 0.
			var prev = dict.Get(key, 0);
			dict[key] = prev + 1;
			return prev;
		}

		public static int Decrement<TKey>(this Dictionary<TKey, int> dict, TKey key)
		{
			var prev = dict.Get(key, 0);
			dict[key] = prev - 1;
			return prev;
		}

		public static Dictionary<TKey, List<TElement>> GroupToDictionary<TSource, TKey, TElement>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector)
		{
			var dict = new Dictionary<TKey, List<TElement>>();
			foreach (var srcElt in source) {
				var key = keySelector(srcElt);
				List<TElement> list;
				// A list is created the first time a key is seen, so each key's list keeps
				// elements in source order.
				if (!dict.TryGetValue(key, out list)) {
					list = new List<TElement>();
					dict[key] = list;
				}
				list.Add(elementSelector(srcElt));
			}
			return dict;
		}

		public static bool IsOrdered<TElement, TKey>(this IEnumerable<TElement> items, Func<TElement, TKey> keySelector, bool strict = false)
		{
			// An empty or one-element sequence counts as ordered, because comparisons start at the
			// second item.
			var prevItem = default(TElement);
			var first = true;
			foreach (var item in items) {
				if (!first) {
					if (strict) {
						// Strict mode also rejects equal neighbours, e.g. keys 1,1,2 pass only
						// when strict is false.
						if (Comparer<TKey>.Default.Compare(keySelector(prevItem), keySelector(item)) >= 0)
							return false;
					}
					else {
						if (Comparer<TKey>.Default.Compare(keySelector(prevItem), keySelector(item)) > 0)
							return false;
					}
				}
				prevItem = item;
				first = false;
			}
			return true;
		}

		public static bool IsOrderedDescending<TElement, TKey>(this IEnumerable<TElement> items, Func<TElement, TKey> keySelector, bool strict = false)
		{
			TElement prevItem = default(TElement);
			bool first = true;
			foreach (var item in items) {
				if (!first) {
					if (strict) {
						// Strict descending rejects equal neighbours, while non-strict rejects
						// only a rise.
						if (Comparer<TKey>.Default.Compare(keySelector(prevItem), keySelector(item)) <= 0)
							return false;
					}
					else {
						if (Comparer<TKey>.Default.Compare(keySelector(prevItem), keySelector(item)) < 0)
							return false;
					}
				}
				prevItem = item;
				first = false;
			}
			return true;
		}

		public static Dictionary<TKey, List<TSource>> GroupToDictionary<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			return source.GroupToDictionary(keySelector, e => e);
		}

		public static List<List<T>> SplitCollection<T>(this IList<T> source, int splitSize)
		{
			var result = new List<List<T>>();
			// splitSize must be above zero for the loop to advance; the last chunk holds the
			// remainder, e.g. 5 items with size 2 give chunks of 2, 2 and 1.
			for (var i = 0; i < source.Count; i += splitSize)
				result.Add(source.Skip(i).Take(splitSize).ToList());
			return result;
		}

		public static T Mutate<T>(this T t, Action<T> action)
		{
			action(t);
			return t;
		}

		public static void AddRange<T>(this ICollection<T> coll, IEnumerable<T> items)
		{
			foreach (var item in items)
				coll.Add(item);
		}

		public static TResult Transform<T,TResult>(this T t, Func<T,TResult> transform)
		{
			return transform(t);
		}

		public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source)
		{
			return new HashSet<T>(source);
		}

		public static IEnumerable<T> GetPage<T>(this IEnumerable<T> source, int pageIndex, int pageSize)
		{
			// pageIndex is zero-based, so page 2 with size 10 covers items 20 to 29.
			return source.Skip(pageIndex * pageSize).Take(pageSize);
		}

		public static bool AnyTwo<T>(this IEnumerable<T> source, Func<T, T, bool> predicate)
		{
			var list = source.ToList();
			// Every ordered pair is tested, including each element with itself, so n items give up
			// to n*n predicate calls.
			return list
				.SelectMany(a => list, (a, b) => new { a, b })
				.Any(e => predicate(e.a, e.b));
		}

		public static bool AllTwo<T>(this IEnumerable<T> source, Func<T, T, bool> predicate)
		{
			var list = source.ToList();
			// As in AnyTwo, the pairs include (a, a) and both (a, b) and (b, a); an empty source
			// returns true.
			return list
				.SelectMany(a => list, (a, b) => new { a, b })
				.All(e => predicate(e.a, e.b));
		}
	}
}
