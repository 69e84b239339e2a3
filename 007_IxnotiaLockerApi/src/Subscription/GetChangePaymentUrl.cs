using Ixnotia.Locker.Models.Subscription;

namespace Ixnotia.Locker.Api.Subscription
{
    ///<summary>
    /// Get the change payment url
    ///</summary>
    public class GetChangePaymentUrl : GetExpressPayUrlBase
    {

        /// <summary>
        /// Returns the specific path for this get endpoint
        /// </summary>
        protected override string OperationPath
        {
            // This reuses the base query, so only the userAgent parameter is sent.
            get { return "service/subscription/1/paymentmethod"; }
        }
    
    }
}
