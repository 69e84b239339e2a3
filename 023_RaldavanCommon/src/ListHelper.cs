/*
 * Index lookups on a List that return a fallback, optionally projecting the found item, when the
 * index is at or past the list's count.
 */
using System;
using System.Collections.Generic;

namespace Raldavan.Common
{
	public static class ListHelper
	{
		public static T Get<T>(this List<T> list, int index, T fallback)
		{
			if (list.Count > index)
				return list[index];
			return fallback;
		}

		public static TResult Get<T, TResult>(this List<T> list, int index, Func<T,TResult> resultSelector, TResult fallback)
		{
			if (list.Count > index)
				return resultSelector(list[index]);
			return fallback;
		}
	}
}
