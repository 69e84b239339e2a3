/*
 * Pairs an observable with the query that produced it, so a subscriber receives the values and can
 * still reach the query.
 */
using System;

namespace velneNex.Umbrella.Web.Query
{
    public static class QueryEntityExtensions
    {
        public static IQueryEntity<T> AsQueryEntity<T>(this IObservable<T> source, IQuery query)
        {
            return new QueryEntity<T>(query, source);
        }

        private class QueryEntity<T> : IQueryEntity<T>
        {
            private readonly IObservable<T> _source;

            public QueryEntity(IQuery query, IObservable<T> source)
            {
                Query = query;
                _source = source;
            }

            public IQuery Query { get; private set; }

            /// <summary>
            /// Implemented explicitly, so it is reached through IObservable&lt;T&gt;; the observer
            /// is handed straight to the source.
            /// </summary>
            IDisposable IObservable<T>.Subscribe(IObserver<T> observer)
            {
                return _source.Subscribe(observer);
            }
        }

    }
}
