using Ixnotia.Locker.Models.Security;

namespace Ixnotia.Locker.Api.Subscription
{
    ///<summary>
    /// Get the current values for the keep alive token
    ///</summary>
    public class GetSessionCheck : GetOperation<SessionCheck>
    {
        /// <summary>
        /// Constructor for GetSessionCheck.
        /// </summary>
        public GetSessionCheck(): 
            base(Endpoints.subscriptionmanager)
        {
        }

        /// <summary>
        /// Returns the specific path for this get endpoint
        /// </summary>
        protected override string OperationPath
        {
            // This path lies outside the service/subscription prefix used by the sibling
            // operations.
            get { return "app/checkSession"; }
        }

        /// <summary>
        /// Overrides http header specific to geting the header information.
        /// </summary>
        protected override void DecorateRequest()
        {
            // The ContentType is set even though a GET sends no body.
            Request.ContentType = "application/xml";
        }

    }
}
