/*
 * Serves an entity query through a memory cache keyed by the query URI, picking the behaviour from
 * the innermost QueryCacheTransaction when an observer subscribes. Each policy builds an
 * observable from the cache lookup, a source fetch or both, and passes it to the query coordinator
 * as a factory before subscribing. FetchOriginalEntity is the only path to the source; it stores
 * each fetched value in the cache and carries the captured transaction into the fetch.
 */
using System;
using System.Linq;

using Microsoft.Practices.ServiceLocation;

using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Web.Cache;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Concurrency;

using System.Reactive;
using System.Reactive.Linq;
using velneNex.Umbrella.Validation;

namespace velneNex.Umbrella.Web.Query.Cache
{
    public class EntityCache<T> : IQueryEntity<T>
        where T : class
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(EntityCache<T>));

        private readonly IQueryEntity<T> sourceEntity;
        
        private readonly IQueryCoordinator _coordinator;

        /// <summary>
        /// sourceEntity must be assigned first because ServiceLocator reads sourceEntity.Query, and
        /// that query must implement IServiceLocatorProvider or the cast throws.
        /// </summary>
        public EntityCache(IQueryEntity<T> source)
        {
            sourceEntity = source;
            CacheService = ServiceLocator.GetInstance<ICacheService>("MemoryCache");
            Schedulers = ServiceLocator.GetInstance<ISchedulers>();
            _coordinator = ServiceLocator.GetInstance<IQueryCoordinator>();            
        }

        public IServiceLocator ServiceLocator
        {
            get { return ((IServiceLocatorProvider)Query).ServiceLocator;  }
        }

        public IQuery Query { get { return sourceEntity.Query; } }

        public ICacheService CacheService { get; set; }
        
        public ISchedulers Schedulers { get; private set; }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // The policy is read per subscription, not at construction; if none is obtained
            // CacheAndRefresh applies, and Inherit and any unlisted value behave the same way.
            switch (QueryCacheTransaction.Current.SelectOrDefault(a => (CachePolicy?)a.Policy) ?? CachePolicy.CacheAndRefresh)
            {
                case CachePolicy.Inherit:
                case CachePolicy.CacheAndRefresh:
                    return CacheAndRefreshPolicy(observer);
                case CachePolicy.NoCache:
                    return NoCachePolicy(observer);
                case CachePolicy.CacheOnly:
                    return CacheOnly(observer);
                case CachePolicy.CacheThenRefresh:
                    return CacheThenRefreshPolicy(observer);
                case CachePolicy.Discard:
                    return DiscardPolicy(observer);
                default:
                    return CacheAndRefreshPolicy(observer);
            }
        }

        /// <summary>
        /// Removes the cached entry, then emits whatever a fresh source fetch returns, and that
        /// fetch writes the entry back.
        /// </summary>
        private IDisposable DiscardPolicy(IObserver<T> observer)
        {
            var op = CacheService.RemoveItemAsync(Query.Uri.ToString());
            if (_log.IsDebugEnabled)
            {
                op = op.Do(_ => _log.DebugFormat("ENTITY_CACHE_DISCARD: " + Query.Uri)).AsAsyncValue();
            }

            // After removal the value is fetched from the source; the fetch is built now, while
            // the transaction is current.
            var fetch = FetchOriginalEntity(false);
            return op
                .SelectValue(
                    _ => fetch)
                .Subscribe(observer);
        }

        /// <summary>
        /// Races the cache lookup against a source fetch and passes on only the first value. On a
        /// hit the cached value wins, but the fetch keeps running because keepRunning makes its
        /// disposal a no-op, so the entry is refreshed for later callers; on a miss the lookup ends
        /// empty and the fetched value is emitted.
        /// </summary>
        private IDisposable CacheAndRefreshPolicy(IObserver<T> observer)
        {
            bool gotResponse = false;
            var query = CacheService.GetItem<T>(Query.Uri.ToString());
            if (_log.IsDebugEnabled)
            {
                query = query.Do(
                        _ =>
                        {
                            _log.DebugFormat("ENTITY_CACHE_HIT: {0}", Query.Uri);
                            gotResponse = true;
                        },
                        () =>
                        {
                            if (!gotResponse)
                            {
                                _log.DebugFormat("ENTITY_CACHE_MISS: {0}", Query.Uri);
                            }
                        }
                     ).AsAsyncValue();
            }
            var output = query.Select(item => item.Value).Merge(FetchOriginalEntity(true)).Take(1);
            return _coordinator.Observe(sourceEntity.Query, () => output).Subscribe(observer);
        }

        /// <summary>
        /// Emits the cached value if there is one; the source is fetched, with keepRunning false,
        /// only when the lookup yields nothing.
        /// </summary>
        private IDisposable CacheThenRefreshPolicy(IObserver<T> observer)
        {
            bool gotResponse = false;
            var query = CacheService.GetItem<T>(Query.Uri.ToString()).Select(item => item.Value);
            if (_log.IsDebugEnabled)
            {
                query = query.Do(
                        _ =>
                        {
                            _log.DebugFormat("ENTITY_CACHE_HIT: {0}", Query.Uri);
                            gotResponse = true;
                        },
                        () =>
                        {
                            if (!gotResponse)
                            {
                                _log.DebugFormat("ENTITY_CACHE_MISS: {0}", Query.Uri);
                            }
                        }
                     ).AsAsyncValue();
            }

            return _coordinator.Observe(sourceEntity.Query, () => query.WhenEmpty(FetchOriginalEntity(false))).Subscribe(observer);
        }

        /// <summary>
        /// Skips the cache read, but the fetched value is still written to the cache by
        /// FetchOriginalEntity.
        /// </summary>
        private IDisposable NoCachePolicy(IObserver<T> observer)
        {
            var query = FetchOriginalEntity(false);
            if (_log.IsDebugEnabled)
            {
                query = query.Do(_ => _log.DebugFormat("ENTITY_CACHE_BYPASS: " + Query.Uri));
            }

            return _coordinator.Observe(sourceEntity.Query, () => query).Subscribe(observer);
        }

        /// <summary>
        /// Reads only the cache; on a miss nothing is emitted and the source is never queried.
        /// </summary>
        private IDisposable CacheOnly(IObserver<T> observer)
        {
            bool gotResponse = false;
            var query = CacheService.GetItem<T>(Query.Uri.ToString()).Select(a => a.Value);
            if (_log.IsDebugEnabled)
            {
                query = query.Do(
                        _ =>
                        {
                            _log.DebugFormat("ENTITY_CACHEONLY_HIT: {0}", Query.Uri);
                            gotResponse = true;
                        },
                        () =>
                        {
                            if (!gotResponse)
                            {
                                _log.DebugFormat("ENTITY_CACHEONLY_MISS: {0}", Query.Uri);
                            }
                        }
                     ).AsAsyncValue();
            }

            return _coordinator.Observe(sourceEntity.Query, () => query).Subscribe(observer);
        }

        /// <summary>
        /// Builds a cold fetch from the source; keepRunning decides whether disposing the returned
        /// subscription reaches the source subscription.
        /// </summary>
        private IObservable<T> FetchOriginalEntity(bool keepRunning)
        {
            // Captured when the fetch is built, because the transaction is only current during the
            // synchronous subscribe that led here and may be popped before the fetch is
            // subscribed.
            var transaction = QueryCacheTransaction.Current;
            var fetch = Observable.Create<T>(observer =>
            {
                // Results are observed on the thread pool, and each is stored under the URI key
                // with a fixed seven-day expiry, passing the result on only once AddItemAsync for
                // it produces a value.
                var s = sourceEntity.ObserveOn(Schedulers.ThreadPool)
                      .Do(_ => { if (_log.IsDebugEnabled) { _log.DebugFormat("ENTITY_CACHE_ADD: {0}", Query.Uri); } })
                      .SelectMany(result =>
                           {
                               return CacheService.AddItemAsync(
                                         Query.Uri.ToString(),
                                         result,
                                         TimeSpan.FromDays(7))
                                       .Select(_ => result);


                           }).Subscribe(observer);

                return keepRunning ? Actions.Null.ToDisposable() : s;                
            });

            // Wrapping re-opens the captured transaction while the fetch subscribes, so the source
            // and any nested caches it subscribes read the same policy and time-to-live.
            if (transaction != null)
            {
                fetch = fetch.AsAsyncValue()
                                    .CacheTransaction(transaction.Policy, transaction.TimeToLive);
            }

            return fetch;
        }
    }    
}
