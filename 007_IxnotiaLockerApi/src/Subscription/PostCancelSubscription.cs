using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Security;
using Ixnotia.Locker.Models.Subscription;

namespace Ixnotia.Locker.Api.Subscription
{
    /// <summary>
    /// Post a request to the service to cancel the subscription.
    /// </summary>
    public class PostCancelSubscription : PostOperation<ResponseStatus>
    {
        // Stores the items to send
        private CancelSubscriptionRequest _cancelSubscriptionRequest;

        /// <summary>
        /// Constructor for PostCancelSubscription.
        /// </summary>
        public PostCancelSubscription(CancelSubscriptionRequest cancelSubscriptionRequest): 
            base(Endpoints.subscriptionmanager)
        {
            // A null request is replaced by a default one, so the post always carries a body.
            _cancelSubscriptionRequest = cancelSubscriptionRequest ?? new CancelSubscriptionRequest();
        }

        /// See <see cref="Operation.OperationPath" />
        protected override string OperationPath
        {
            get { return "service/subscription/1/cancelsub"; }
        }

        /// See <see cref="PostOperation{T}.GetDataStreamToSend" />
        protected override Stream GetDataStreamToSend()
        {
            return _cancelSubscriptionRequest.GetSerializedStream();
        }

        /// <summary>
        /// See <see cref="Op.ParseResult"/>.
        /// </summary>
        /// <param name="xDocument"></param>
        /// <param name="statusCode"></param>
        /// <returns></returns>
        protected override async Task ParseResult(XDocument xDocument, HttpStatusCode statusCode)
        {
            try
            {
                Result = await Parse<ResponseStatus>(xDocument);
            }
            catch (Exception ex)
            {
                Result = new ResponseStatus { StatusCode = "500", StatusMessage = ex.ToString() };
                Succeeded = false;
            }
            finally
            {
                // Cannot really track success or failure here
                Succeeded = true;
            }
        }

        /// <summary>
        /// See <see cref="PostOperation{T}.GetOnSuccessInvalidatableLibraryItemTypes" />
        /// </summary>
        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.None;
        }
    }
}
