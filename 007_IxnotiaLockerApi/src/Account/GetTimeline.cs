/*
 * Names the timeline request: the ProperoApi endpoint, which GetUriBase maps to the locker base
 * URI, fixed path service/content/1/timeline, and Timeline as result type.
 */
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Account
{
    public class GetTimeline : GetOperation<Timeline>
    {
        public GetTimeline()
            : base(Endpoints.ProperoApi)
        {
        }

        protected override string OperationPath
        {
            get
            {
                return "service/content/1/timeline";
            }
        }
    }
}
