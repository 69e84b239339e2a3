/*
 * Base for paged searches. It adds Query, Before and After to the paged settings and turns caching
 * off, overriding the GetPagedList default.
 */
using System;
using Ixnotia.Locker.Models;

namespace Ixnotia.Locker.Api.Search
{
    public abstract class GetSearch<TResult> : GetPagedList<TResult>
        where TResult : PagedList
    {
        protected GetSearch(Endpoints endpoint) : base(endpoint)
        {
        }

        public string Query { get; set; }

        public DateTime? Before { get; set; }

        public DateTime? After { get; set; }

        protected override bool GetIsCacheable()
        {
            return false;
        }
    }
}
