/*
 * Wraps a query builder in a QueryExecution. The default overload shares one static
 * WebRequestCreate across all queries; the other takes the request factory from the caller.
 */
using System.Net;
using Microsoft.Practices.ServiceLocation;
using velneNex.Umbrella.Web.Phone;

namespace velneNex.Umbrella.Web.Query
{
    public static class QueryExecutionExtensions
    {
        static readonly IWebRequestCreate DefaultWebRequestProvider = new WebRequestCreate();

        public static IQuery ToQuery(this IQueryBuilder query)
        {
            return new QueryExecution(query, DefaultWebRequestProvider);
        }

        public static IQuery ToQuery(this IQueryBuilder query, IWebRequestCreate webRequestProvider)
        {
            return new QueryExecution(query, webRequestProvider);
        }
    }
}
