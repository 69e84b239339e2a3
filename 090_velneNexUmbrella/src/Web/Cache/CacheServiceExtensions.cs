/*
 * Obsolete synchronous wrappers over ICacheService. Each calls the matching asynchronous method,
 * then First() on the result, so the caller waits for that value.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Disposables;

namespace velneNex.Umbrella.Web.Cache
{
	public static class CacheServiceExtensions
	{
		[Obsolete("Use AddStreamAsync instead")]
		public static void AddStream(this ICacheService cache, String key, Stream stream, TimeSpan timeToLive)
		{
			cache.AddStreamAsync(key, stream, timeToLive).First();
		}

		[Obsolete("Use AddItemAsync instead")]
		public static void AddItem<T>(this ICacheService cache, String key, T item, TimeSpan timeToLive) where T : class
		{
			cache.AddItemAsync(key, item, timeToLive).First();
		}

		[Obsolete("Use ClearAsync instead")]
		public static void Clear(this ICacheService cache)
		{
			cache.ClearAsync().First();
		}
	}
}
