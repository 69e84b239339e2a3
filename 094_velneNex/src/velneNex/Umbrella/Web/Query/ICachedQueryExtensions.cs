/*
 * Fluent helpers that register cache-key adjustments on a cached query, an ignored parameter or a
 * custom key selector, and return the same query for chaining.
 */
using System;

namespace velneNex.Umbrella.Web.Query
{
    public static class ICachedQueryExtensions
    {
        public static ICachedQuery CacheIgnoreParameter(this ICachedQuery query, string name)
        {
            query.AddIgnoredParameter(name);
            return query;
        }

        public static ICachedQuery CacheKeySelector(this ICachedQuery query, Func<IQuery, string, string> selector)
        {
            query.AddCustomKeySelector(selector);
            return query;
        }
    }
}
