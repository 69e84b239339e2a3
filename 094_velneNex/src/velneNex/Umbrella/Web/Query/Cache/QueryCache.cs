/*
 * Wraps an IQuery with a cache keyed by a normalized request URI, and chooses how cache and
 * network interact from the policy of the current QueryCacheTransaction. The key drops ignored
 * query parameters and then runs the custom key selectors in the order they were added. Cached
 * entries are read as a stream and kept only while younger than the transaction's time-to-live, or
 * else the one given to the constructor. Network results pass through ProcessResponse, which
 * writes a copy into the cache and returns a readable stream. Both the cache service and the
 * schedulers come from the source query's service locator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Microsoft.Practices.ServiceLocation;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Services.Diagnostics;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Web.Cache;
using System.IO;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Web.Query.Cache
{
    internal class QueryCache : ICachedQuery
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(QueryCache));
        private Uri _uri;
        private List<string> _ignoredQueryParameters = new List<string>();
        private List<Func<IQuery, string, string>> _customKeySelectors = new List<Func<IQuery, string, string>>();

        public QueryCache(IQuery query, TimeSpan timeToLive)
        {
            SourceQuery = query;
            TimeToLive = timeToLive;

            Schedulers = ServiceLocator.GetInstance<ISchedulers>();
            CacheService = ServiceLocator.GetInstance<ICacheService>();
        }

        public IQuery SourceQuery { get; private set; }

        public TimeSpan TimeToLive { get; private set; }

        public ICacheService CacheService { get; private set; }

        public ISchedulers Schedulers { get; private set; }

        public void AddIgnoredParameter(string parameterName)
        {
            _ignoredQueryParameters.Add(parameterName);
        }

        public void AddCustomKeySelector(Func<IQuery, string, string> selector)
        {
            _customKeySelectors.Add(selector);
        }

        public Uri Uri
        {
            get
            {
                return Lazy.Get(ref _uri, () =>
                {
                    var uri = SourceQuery.Uri.OriginalString;

                    if (_ignoredQueryParameters.Any())
                    {
                        var queryParams = SourceQuery.Uri.Query.Split(new[] { '?', '&' }, StringSplitOptions.RemoveEmptyEntries)
                                                    .Select(p =>
                                                    {
                                                        var s = p.Split('=');
                                                        return new { Param = Uri.UnescapeDataString(s[0]), Value = p };
                                                    })
                                                    .Where(k => !_ignoredQueryParameters.Contains(k.Param))
                                                    .Select(k => k.Value)
                                                    .ToArray();

                        var baseUri = SourceQuery.Uri.AbsoluteUri.Split('?').FirstOrDefault();
                        string requestUri = baseUri + "?" + (String.Join("&", queryParams));

                        uri = requestUri;
                    }

                    if (_customKeySelectors.Any())
                    {
                        // Each selector receives the query and the previous selector's output, so
                        // their order changes the final key.
                        uri = _customKeySelectors.Aggregate(uri, (seed, selector) => selector(SourceQuery, seed));
                    }


                    return new Uri(uri);
                });
            }
        }

        IEnumerable<KeyValuePair<string, string>> IQuery.Headers
        {
            get { return SourceQuery.Headers; }
        }

        public IDisposable Subscribe(IObserver<QueryResponse> observer)
        {
            // The policy comes from the ambient transaction; any value not listed falls through to
            // CacheAndRefresh.
            switch (QueryCacheTransaction.Current.SelectOrDefault(a => a.Policy))
            {
                default:
                case CachePolicy.CacheAndRefresh:
                    return CacheAndRefreshPolicy(observer);

                case CachePolicy.CacheOnly:
                    return CacheOnly(observer);

                case CachePolicy.CacheThenRefresh:
                    return CacheThenRefreshPolicy(observer);

                case CachePolicy.NoCache:
                    return NoCachePolicy(observer);

                case CachePolicy.Discard:
                    return DiscardPolicy(observer);
            }
        }

        private IDisposable DiscardPolicy(IObserver<QueryResponse> observer)
        {
            // The entry is removed first; the response is then fetched from the source query.
            IAsyncValue<Unit> removeItem = CacheService.RemoveItemAsync(Uri.ToString());

            if (_log.IsDebugEnabled)
            {
                removeItem = removeItem.Do(_ => _log.DebugFormat("CACHE_DISCARD: " + Uri)).AsAsyncValue();
            }

            // The fetch starts only after the removal completes, so a later read cannot return the
            // discarded entry.
            return removeItem.SelectValue(_ => FetchOriginalResponse(false)).Subscribe(observer);
        }

        private IDisposable NoCachePolicy(IObserver<QueryResponse> observer)
        {
            var fetch = FetchOriginalResponse(false);

            if (_log.IsDebugEnabled)
            {
                fetch = fetch.Do(_ => _log.DebugFormat("CACHE_BYPASS: " + Uri));
            }

            return fetch.Subscribe(observer);
        }

        private IDisposable CacheThenRefreshPolicy(IObserver<QueryResponse> observer)
        {
            // Tries the cache first and uses the network fetch when the cache yields nothing;
            // Take(1) delivers a single response.
            return FetchCacheResponse("CACHE_THEN_REFRESH")
                .WhenEmpty(FetchOriginalResponse(false))
                .Take(1)
                .Subscribe(observer);
        }

        private IDisposable CacheOnly(IObserver<QueryResponse> observer)
        {
            return FetchCacheResponse("CACHE_ONLY")
                .Subscribe(observer);
        }


        private IDisposable CacheAndRefreshPolicy(IObserver<QueryResponse> observer)
        {
            // Cache and network run together and the first response wins. Because keepRunning is
            // true, Take(1) disposing the network side does not cancel it, so the fetch still
            // finishes and ProcessResponse refreshes the cache even after a cache hit was
            // delivered.
            var merged = FetchCacheResponse("CACHE_AND_REFRESH")
                .Merge(FetchOriginalResponse(true))
                .Take(1);

            if (_log.IsDebugEnabled)
            {
                bool gotResponse = false;

                merged = merged.Do(_ => gotResponse = true)
                    .Finally(() =>
                    {
                        // Reached when the sequence ends with no response, for example a cache
                        // miss with a source that completes empty.
                        if (!gotResponse)
                        {
                            _log.DebugFormat("CACHE_AND_REFRESH_COMPLETED: {0}", Uri);
                        }
                    });
            }

            return merged.Subscribe(observer);
        }

        private IObservable<QueryResponse> FetchCacheResponse(string debugText)
        {
            // Example: with a 5-minute ttl, an item created 3 minutes ago passes the Where below,
            // while one created 6 minutes ago is skipped and counts as a miss.
            var ttl = QueryCacheTransaction.Current.SelectOrDefault(a => a.TimeToLive) ?? TimeToLive;

            var fetchCache = CacheService.GetStream(Uri.ToString())
                .Where(item => (Schedulers.ThreadPool.Now.UtcDateTime - item.CreationDate < ttl))
                .Select(item => new QueryResponse(null, item.Value));

            var hit = false;
            if (_log.IsDebugEnabled)
            {
                fetchCache = fetchCache
                    .Do(_ =>
                    {
                        _log.DebugFormat("{0}_HIT: {1}", debugText, Uri);
                        hit = true;
                    }, () =>
                    {
                        // MISS is logged on completion only when no item passed the freshness
                        // filter.
                        if (!hit) _log.DebugFormat("{0}_MISS: {1}", debugText, Uri);
                    });
            }

            return fetchCache;
        }

        private IObservable<QueryResponse> FetchOriginalResponse(bool keepRunning)
        {
            return Observable.Create<QueryResponse>(observer =>
                {
                    var subscription = SourceQuery
                        .ObserveOn(Schedulers.ThreadPool)
                        .SelectMany(r => ProcessResponse(r))
                        .Take(1)
                        .Subscribe(observer);

                    // With keepRunning set, the caller receives a disposable that does not touch
                    // the source subscription, so the fetch and its cache write outlive the
                    // subscriber.
                    return keepRunning ? Actions.Null.ToDisposable() : subscription;
                });
        }

        private IAsyncValue<QueryResponse> ProcessResponse(QueryResponse response)
        {
            // A seekable stream can be copied and then rewound, so the caller gets the original
            // while the copy is cached in the background.
            if (response.Stream.CanSeek)
            {
                MemoryStream cacheStream = new MemoryStream((int)response.Stream.Length);
                response.Stream.CopyTo(cacheStream);
                cacheStream.Position = 0;

                // The cache write is not awaited: the copy is disposed when it ends, and failures
                // are only logged. The 7-day lifetime passed here is separate from the ttl that
                // FetchCacheResponse checks when it reads.
                CacheService.AddStreamAsync(Uri.ToString(), cacheStream, TimeSpan.FromDays(7))
                    .Finally(() => cacheStream.Dispose()).Subscribe(Actions<Unit>.Null, e => this.Log().Error("Failed to write entry in the cache", e), () =>
                    {
                        if (_log.IsDebugEnabled)
                        {
                            _log.DebugFormat("CACHE_ADD: {0}", Uri);
                        }
                    });

                // Rewinding after CopyTo lets the caller read the original stream from the start.
                response.Stream.Position = 0;

                return AsyncValue.Return(response, Schedulers.ThreadPool);
            }
            else
            {
                // A non-seekable stream can be read only once, so a single in-memory copy serves
                // both the cache and the caller.
                MemoryStream cacheStream = new MemoryStream();
                response.Stream.CopyTo(cacheStream);
                cacheStream.Position = 0;

                if (_log.IsDebugEnabled)
                {
                    _log.DebugFormat("CACHE_ADD_SYNC: {0}", Uri);
                }

                // Here the write is awaited, and the copy is rewound after the cache has read it;
                // the response keeps the original headers.
                return CacheService.AddStreamAsync(Uri.ToString(), cacheStream, TimeSpan.FromDays(7))
                    .Do(_ => cacheStream.Position = 0)
                    .Select(_ => new QueryResponse(response.Headers, cacheStream))
                    .AsAsyncValue();
            }
        }

        public IServiceLocator ServiceLocator
        {
            // The cast throws if the source query is not an IServiceLocatorProvider, and the
            // constructor needs this property.
            get { return ((IServiceLocatorProvider)SourceQuery).ServiceLocator; }
        }
    }
}
