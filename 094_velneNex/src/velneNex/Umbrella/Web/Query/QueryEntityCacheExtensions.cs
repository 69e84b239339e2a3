/*
 * Extension that wraps a query entity source in an EntityCache.
 */
namespace velneNex.Umbrella.Web.Query
{
    public static class QueryEntityCacheExtensions
    {
        public static IQueryEntity<T> Cache<T>(this IQueryEntity<T> source) where T : class
        {
            return new Cache.EntityCache<T>(source);
        }
    }
}
