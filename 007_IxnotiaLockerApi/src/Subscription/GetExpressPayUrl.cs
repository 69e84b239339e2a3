using Ixnotia.Locker.Models.Subscription;

namespace Ixnotia.Locker.Api.Subscription
{
    ///<summary>
    /// Get the express pay url
    ///</summary>
    public class GetExpressPayUrl : GetExpressPayUrlBase
    {
        /// <summary>
        /// Returns the specific path for this get endpoint
        /// </summary>
        protected override string OperationPath
        {
            // This reuses the base query, so only the userAgent parameter is sent.
            get { return "service/subscription/1/expresspayurl"; }
        }
    }
}
