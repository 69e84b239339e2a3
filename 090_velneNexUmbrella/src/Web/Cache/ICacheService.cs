/*
 * Keyed cache of objects and streams. Each entry gets a time to live when added, and reads return
 * a CacheItem carrying its creation date. Removal, clearing and Scavenge are separate async
 * operations.
 */
using System;
using System.Reactive;

namespace velneNex.Umbrella.Web.Cache
{
	public interface ICacheService
	{
		IAsyncValue<CacheItem<TResult>> GetItem<TResult>(String key) where TResult : class;
		IAsyncValue<CacheItem<System.IO.Stream>> GetStream(String key);
		IAsyncValue<Unit> AddStreamAsync(String key, System.IO.Stream stream, TimeSpan timeToLive);
		IAsyncValue<Unit> AddItemAsync<T>(String key, T item, TimeSpan timeToLive) where T : class;

		IAsyncValue<Unit> RemoveItemAsync(String key);

		IAsyncValue<Unit> ClearAsync();

		IAsyncValue<Unit> Scavenge();
	}
}
