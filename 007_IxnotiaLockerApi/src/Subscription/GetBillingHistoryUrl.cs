using Ixnotia.Locker.Models.Subscription;

namespace Ixnotia.Locker.Api.Subscription
{

    ///<summary>
    /// Get the billing history url
    ///</summary>
    public class GetBillingHistoryUrl : GetExpressPayUrlBase
    {

        /// <summary>
        /// Returns the specific path for this get endpoint
        /// </summary>
        protected override string OperationPath
        {
            // This reuses the base query, so only the userAgent parameter is sent.
            get { return "service/subscription/1/billinghistory"; }
        }

    }
}
