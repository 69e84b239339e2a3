/*
 * Adds operators that make a cache policy and time-to-live visible to an async value's
 * subscription by opening a QueryCacheTransaction around the call to Subscribe.
 */
using System;

using velneNex.Umbrella;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Validation;

using System.Reactive.Linq;

namespace velneNex.Umbrella.Web.Query.Cache
{
    public static class AsyncValueExtensions
    {
        public static IAsyncValue<T> Cache<T>(this IAsyncValue<T> source, CachePolicy policy, TimeSpan? ttl = null)
        {
            return source.CacheTransaction(policy, ttl);
        }

        public static IAsyncValue<T> CacheTransaction<T>(this IAsyncValue<T> source, CachePolicy policy, TimeSpan? ttl = null)
        {
            return Observable.Create<T>(observer =>
            {
                // The transaction is popped as soon as Subscribe returns, so only work done
                // synchronously during subscription can read it as current.
                using (new QueryCacheTransaction(policy, ttl))
                {
                    return source.Subscribe(observer);
                }
            }).AsAsyncValue();
        }

        /// <summary>
        /// Opens a transaction only when none is current, so a policy set by an enclosing caller
        /// takes precedence over this one.
        /// </summary>
        public static IAsyncValue<T> CacheTransactionDefault<T>(this IAsyncValue<T> source, CachePolicy policy, TimeSpan? ttl = null)
        {
            return Observable.Create<T>(observer =>
            {
                if (QueryCacheTransaction.Current == null)
                {
                    using (new QueryCacheTransaction(policy, ttl))
                    {
                        return source.Subscribe(observer);
                    }
                }
                else
                {
                    return source.Subscribe(observer);
                }
            }).AsAsyncValue();
        }
    }
}
