/*
 * Fetches a page of media from the content endpoint, optionally for a given session, and adds a
 * filter parameter to the inherited paging query.
 */
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.Models;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Media
{
    public class GetMediaList : GetPagedList<MediaList>
    {
        public GetMediaList(ISession session = null)
            : base(Endpoints.Content, session)
        {
        }

        public MediaFilters? Filter { get; set; }

        protected override string OperationPath
        {
            get { return "service/content/1/media"; }
        }

        protected override void DecorateQueryString(SimpleQueryString qs)
        {
            base.DecorateQueryString(qs);
            if (Filter != null)
            {
                // ToString on the nullable gives the name of the enum value.
                qs["filter"] = Filter.ToString();
            }
        }
    }
}
