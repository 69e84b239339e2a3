using Ixnotia.Locker.Models.Subscription;

namespace Ixnotia.Locker.Api.Subscription
{
    ///<summary>
    /// Get the public change payment url
    ///</summary>
    public class GetChangePaymentUrlPublic : GetExpressPayUrlPublicBase
    {

        /// <summary>
        /// Returns the specific path for this get endpoint
        /// </summary>
        protected override string OperationPath
        {
            // The public app/billing path carries the hash in the query instead of relying on the
            // session.
            get { return "app/billing/1/paymentmethod"; }
        }

   }
}
