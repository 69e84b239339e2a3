/*
 * Caches objects in memory behind string-keyed weak references, while a timestamped list of strong
 * references keeps each added object alive for at least the time-to-live. A timer that fires every
 * time-to-live period, and the Scavenge method, drop strong references older than that period.
 * After that the garbage collector may reclaim the object, and its key stops yielding a value.
 * Reads, writes and scavenging run on schedulers supplied separately, and stream operations throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using velneNex.Umbrella;
using velneNex.Umbrella.Collections;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Threading;

namespace velneNex.Umbrella.Web.Cache
{
	public class WeakReferenceMemoryCache : ICacheService
	{
		private readonly SynchronizedDictionary<string, WeakReference> _cache = new SynchronizedDictionary<string, WeakReference>();
		private readonly IScheduler _readScheduler;
		private readonly IScheduler _writeScheduler;
		private readonly IScheduler _scavengingScheduler;
		private readonly TimeSpan _timeToLive;
		private readonly Timer _scavengeTimer;

		/// <summary>
		/// Pairs each added object with its UTC add time; entries are removed only by
		/// ScavengeInternal.
		/// </summary>
		private readonly List<KeyValuePair<DateTime, Object>> _referenceHolder = new List<KeyValuePair<DateTime, Object>>();

		[ Obsolete( "Define the read and write schedulers" ) ]
		public WeakReferenceMemoryCache( IScheduler scavengingScheduler ) : this ( Scheduler.Immediate, Scheduler.Immediate, scavengingScheduler) { }

		public WeakReferenceMemoryCache( IScheduler readScheduler, IScheduler writeScheduler, IScheduler scavengingScheduler, TimeSpan? timeToLive = null )
		{
			_readScheduler = readScheduler;
			_writeScheduler = writeScheduler;
			_scavengingScheduler = scavengingScheduler;
			_timeToLive = timeToLive ?? TimeSpan.FromSeconds( 60 );

			// With the default 60 s, the first scavenge fires after 60 s and then every 60 s. An
			// object added at time t is released at the first tick after t+60 s, which is between
			// 60 and about 120 s later.
			_scavengeTimer = new Timer( ScavengeInternal, null, _timeToLive, _timeToLive );
		}

		public IAsyncValue<CacheItem<TResult>> GetItem<TResult>( String key ) where TResult : class
		{
			return Observable.Create<CacheItem<TResult>>( observable =>
			{
				WeakReference result = _cache.GetValueOrDefault( key );

				// Null when the key is missing, when the object was collected, or when it is not a
				// TResult.
				var promotedResult = result.SelectOrDefault( r => r.Target as TResult );

				if ( promotedResult != null )
				{
					observable.OnNext( new CacheItem<TResult>( _readScheduler.Now.ToUniversalTime(), promotedResult ) );
				}
				else if ( result != null )
				{
					// An entry exists but yields nothing, so every dead entry in the cache, not
					// only this key, is purged under the write lock. A live entry of another type
					// is kept.
					_cache.Lock.Write( d => d.RemoveKeys( d.Where( p => !p.Value.IsAlive ).Select( p => p.Key ).ToList() ) );
				}

				observable.OnCompleted();

				return Actions.Null.ToDisposable();
			} )
			.SubscribeOn( _readScheduler )
			.AsAsyncValue();
		}

		public IAsyncValue<CacheItem<Stream>> GetStream( String key )
		{
			throw new NotSupportedException();
		}

		public IAsyncValue<Unit> AddStreamAsync( String key, Stream stream, TimeSpan timeToLive )
		{
			throw new NotSupportedException();
		}

		public IAsyncValue<Unit> AddItemAsync<T>( String key, T item, TimeSpan timeToLive ) where T : class
		{
			return AsyncValue.DeferredStart( () =>
			{
				_cache[ key ] = new WeakReference( item );

				lock ( _referenceHolder )
				{
					_referenceHolder.Add( new KeyValuePair<DateTime, Object>( _writeScheduler.Now.UtcDateTime, item ) );
				}
			}, _writeScheduler );
		}

		public IAsyncValue<Unit> RemoveItemAsync( String key )
		{
			return AsyncValue.DeferredStart( () => { _cache.Remove( key ); }, _writeScheduler );
		}

		public IAsyncValue<Unit> ClearAsync()
		{
			return AsyncValue.DeferredStart( () => _cache.Clear(), _writeScheduler );
		}

		public IAsyncValue<Unit> Scavenge()
		{
			return AsyncValue.DeferredStart( () => ScavengeInternal(), _scavengingScheduler );
		}

		private void ScavengeInternal( Object dummy = null )
		{
			try
			{
				lock ( _referenceHolder )
				{
					_referenceHolder.Remove( p => p.Key + _timeToLive < _scavengingScheduler.Now.UtcDateTime );
				}
			}
			catch ( Exception ex )
			{
				this.Log().Error( ex );
			}
		}
	}
}
