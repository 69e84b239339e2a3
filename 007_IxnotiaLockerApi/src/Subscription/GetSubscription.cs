using Ixnotia.Locker.Models.Subscription;

namespace Ixnotia.Locker.Api.Subscription
{
    ///<summary>
    /// Get the current service subscription
    ///</summary>
    public class GetSubscription : GetOperation<SubscriptionDetails>
    {
        /// <summary>
        /// Constructor for GetSubscription.
        /// </summary>
        public GetSubscription()
            : base(Endpoints.subscriptionmanager)
        {        }

        /// <summary>
        /// Returns the specific path for this get endpoint
        /// </summary>
        protected override string OperationPath
        {
            // There are no query parameters. The endpoint identifies the subscription from the
            // session alone.
            get { return "service/subscription/1/currentsubscription"; }
        }
    }
}
