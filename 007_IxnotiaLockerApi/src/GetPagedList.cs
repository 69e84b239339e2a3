/*
 * Base for paged GET operations. The optional Limit, Marker, Sort and Order values become query
 * parameters, and subclasses extend DecorateQueryString to add their own parameters before the
 * string is rendered. Results are cacheable by default.
 */
using System;
using Ixnotia.Locker.Models;

namespace Ixnotia.Locker.Api
{
    public abstract class GetPagedList<TContentList> : GetOperation<TContentList>
        where TContentList : PagedList
    {
        protected GetPagedList(Endpoints endpoint, Interfaces.ISession session=null) : base(endpoint, session)
        {
        }

        public int? Limit { get; set; }

        public int? Marker { get; set; }

        public SortCriteria? Sort { get; set; }

        public SortOrder? Order { get; set; }

        /// <summary>
        /// True once this page reaches the total. With Marker 200, Count 50 and Total 250, the test
        /// 250 &lt;= 250 holds. It stays false while there is no Result.
        /// </summary>
        public bool IsAtEnd
        {
            get { return Result != null && (Result.Total <= ((Marker ?? 0) + (Result.Count))); }
        }

        protected override string GetUriQuery()
        {
            var qs = new SimpleQueryString();
            DecorateQueryString(qs);
            return qs.ToString();
        }

        /// <summary>
        /// Each parameter is added only when its property is set; enum values are sent by name.
        /// </summary>
        protected virtual void DecorateQueryString(SimpleQueryString qs)
        {
            if (Limit != null)
            {
                qs["limit"] = Limit.Value.ToString();
            }
            if (Marker != null)
            {
                qs["marker"] = Marker.Value.ToString();
            }
            if (Sort != null)
            {
               qs["sort"] = Sort.Value.ToString();
            }
            if (Order != null)
            {
                qs["order"] = Order.Value.ToString();
            }
        }

        protected override bool GetIsCacheable()
        {
            return true;
        }
    }
}
