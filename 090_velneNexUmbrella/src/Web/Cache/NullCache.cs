/*
 * Cache that stores nothing. Every read, add, remove and clear returns AsyncValue.Empty on the
 * read scheduler, while Scavenge returns Unit on the scavenging scheduler. Use it wherever an
 * ICacheService is required but nothing should be kept.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;

namespace velneNex.Umbrella.Web.Cache
{
	public class NullCache : ICacheService
	{
		private readonly IScheduler _readScheduler, _scavengingScheduler;

		/// <summary>
		/// The obsolete constructor uses Scheduler.Immediate for reads and Scheduler.CurrentThread
		/// for scavenging.
		/// </summary>
		[Obsolete("Specify schedulers")]
		public NullCache() : this(Scheduler.Immediate, Scheduler.CurrentThread)
		{
		}
		
		public NullCache(IScheduler readScheduler, IScheduler scavengingScheduler)
		{
			_readScheduler = readScheduler;
			_scavengingScheduler = scavengingScheduler;
		}

		public IAsyncValue<CacheItem<TResult>> GetItem<TResult>(string key) where TResult : class
		{
			return AsyncValue.Empty<CacheItem<TResult>>(_readScheduler);
		}

		public IAsyncValue<CacheItem<System.IO.Stream>> GetStream(string key)
		{
			return AsyncValue.Empty<CacheItem<System.IO.Stream>>(_readScheduler);
		}

		public IAsyncValue<Unit> AddStreamAsync(string key, System.IO.Stream stream, TimeSpan timeToLive)
		{
			return AsyncValue.Empty<Unit>(_readScheduler);
		}

		public IAsyncValue<Unit> AddItemAsync<T>(String key, T item, TimeSpan timeToLive) where T: class
		{
			return AsyncValue.Empty<Unit>(_readScheduler);
		}

		public IAsyncValue<Unit> RemoveItemAsync(string key)
		{
			return AsyncValue.Empty<Unit>(_readScheduler);
		}

		public IAsyncValue<Unit> ClearAsync()
		{
			return AsyncValue.Empty<Unit>(_readScheduler);
		}

		public IAsyncValue<Unit> Scavenge()
		{
			// Unlike the other members, this one yields a value, Unit.Default, instead of
			// AsyncValue.Empty.
			return AsyncValue.Return<Unit>(Unit.Default, _scavengingScheduler);
		}
	}
}
