/*
 * Shares one running observable among concurrent identical queries. A query is keyed by its URI
 * plus the cache policy and time-to-live of the current QueryCacheTransaction. The first caller
 * for a key builds the observable from its factory and stores it in a synchronized dictionary,
 * with a callback that removes the entry on unsubscription. Later callers with an equal key get
 * the stored observable instead of starting a new request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using velneNex.Umbrella.Collections;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Web.Cache;

namespace velneNex.Umbrella.Web.Query.Cache
{
    public class QueryCoordinator : IQueryCoordinator
    {
        SynchronizedDictionary<QueryEntry, Object> _liveQueries = new SynchronizedDictionary<QueryEntry, object>();

        public QueryCoordinator()
        {
        }

        IObservable<T> IQueryCoordinator.Observe<T>(IQuery sourceQuery, Func<IObservable<T>> source)
        {
            var transaction = QueryCacheTransaction.Current;
            var entry = new QueryEntry(sourceQuery.Uri, transaction.SelectOrDefault(t => t.Policy), transaction.SelectOrDefault(t => t.TimeToLive));

            var created = false;
            // The factory runs only when no equal entry exists, so the created flag tells a new
            // query from a coalesced one.
            var queryData = _liveQueries.FindOrCreate(entry, () =>
            {
                created = true;

                var sourceObservable = source();

                // Removing the entry on unsubscription lets the next caller with the same key
                // start a fresh request.
                return sourceObservable.PublishAndMonitorUnsubscribe(() => _liveQueries.Remove(entry));
            });

            if (this.Log().IsDebugEnabled)
            {
                if (created)
                {
                    this.Log().DebugFormat("[QUERY_CREATED] {0}", sourceQuery.Uri);
                }
                else
                {
                    this.Log().DebugFormat("[QUERY_COALESCED] {0}", sourceQuery.Uri);
                }
            }

            // A key is shared only by URI, policy and TTL, so a caller asking for a different
            // element type for the same URI is rejected here.
            if (queryData as IObservable<T> == null) throw new InvalidOperationException("The type of the observable for [{0}] is different from this query. (is [{1}, should be [{2}])".InvariantCultureFormat(sourceQuery.Uri, typeof(IObservable<T>), queryData.GetType()));

            return queryData as IObservable<T>;
        }

        class QueryEntry
        {
            public QueryEntry(Uri uri, CachePolicy? cachePolicy, TimeSpan? timeToLive)
            {
                Uri = uri;
                CachePolicy = cachePolicy;
                TimeToLive = timeToLive;
            }

            public Uri Uri { get; private set; }

            public CachePolicy? CachePolicy { get; private set; }

            public TimeSpan? TimeToLive { get; private set; }

            public override bool Equals(object obj)
            {
                var entry = obj as QueryEntry;
                if (entry != null)
                {
                    // Example: two calls for the same URI outside any transaction both have a null
                    // policy and TTL, so they are equal and coalesce. The same URI under CacheOnly
                    // and under NoCache gives two separate entries.
                    return Uri == entry.Uri && CachePolicy == entry.CachePolicy && TimeToLive == entry.TimeToLive;
                }

                return base.Equals(obj);
            }

            public override int GetHashCode()
            {
                int hash = Uri.GetHashCode() 
                    ^ CachePolicy.SelectOrDefault(p=>p.Value.GetHashCode())
                    ^ TimeToLive.SelectOrDefault(p=> p.Value.GetHashCode());
                return hash;
            }
        }
    }
}
