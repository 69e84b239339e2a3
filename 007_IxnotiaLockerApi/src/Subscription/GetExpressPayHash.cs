using Ixnotia.Locker.Models.Subscription;

namespace Ixnotia.Locker.Api.Subscription
{

    ///<summary>
    /// Get the express pay hash
    ///</summary>
    public class GetExpressPayHash : GetExpressPayUrlBase
    {

        /// <summary>
        /// Returns the specific path for this get endpoint
        /// </summary>
        protected override string OperationPath
        {
            // This sits under the identity path, but it shares the subscription query building and
            // sends userAgent.
            get { return "service/identity/1/hash"; }
        }

    }
}
