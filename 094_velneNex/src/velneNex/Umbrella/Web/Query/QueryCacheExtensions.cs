/*
 * Extension that wraps any IQuery in a QueryCache with the given TTL.
 */
using System;
namespace velneNex.Umbrella.Web.Query
{
    public static class QueryCacheExtensions
    {
        public static ICachedQuery Cache(this IQuery query, TimeSpan timeToLive)
        {
            return new Cache.QueryCache(query, timeToLive);
        }
    }
}
