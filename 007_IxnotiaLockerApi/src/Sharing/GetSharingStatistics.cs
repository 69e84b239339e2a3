/*
 * Fetches sharing statistics from the fixed path service/share/1/statistics on the default
 * endpoint, passing null as the second base argument.
 */
using Ixnotia.Locker.Models.Sharing;

namespace Ixnotia.Locker.Api.Sharing
{
    public class GetSharingStatistics : GetOperation<SharingStatistics>
    {
        public GetSharingStatistics()
            : base(Endpoints.Default, null)
        {
        }

        protected override string OperationPath
        {
            get { return "service/share/1/statistics"; }
        }

        /// <summary>
        /// Returning false reports the response as not cacheable.
        /// </summary>
        protected override bool GetIsCacheable()
        {
            return false;
        }
    }
}
