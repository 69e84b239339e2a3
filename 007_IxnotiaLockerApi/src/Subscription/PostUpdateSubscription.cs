using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Subscription;
using Ixnotia.Locker.Models.Security;
using System.Net;

namespace Ixnotia.Locker.Api.Subscription
{
    /// <summary>
    /// Post XML to the server to update the subscription.
    /// </summary>
    public class PostUpdateSubscription : PostOperation<ResponseStatus>
    {
        //Stores the item to send
        private readonly UpdateSubscriptionRequest _request;

        /// <summary>
        /// Update Subscription
        /// </summary>
        /// <param name="request">request</param>
        public PostUpdateSubscription(UpdateSubscriptionRequest request)
            : base(Endpoints.subscriptionmanager)
        {
            // A null request is rejected here so that GetDataStreamToSend can assume _request is
            // set.
            if (request == null)
                throw new ArgumentNullException("request");
            _request = request;
        }

        /// <summary>
        /// Update Subscription
        /// </summary>
        /// <param name="offerId">offerId</param>
        /// <param name="isReactivationAdd">isReactivationAdd</param>
        public PostUpdateSubscription(
            string offerId,
            bool isReactivationAdd = false)
            : base(Endpoints.subscriptionmanager)
        {
            // An empty offer id is rejected as well as null, since a request without an offer has
            // nothing to update.
            if (string.IsNullOrEmpty(offerId))
                throw new ArgumentNullException("offerId");
            _request = new UpdateSubscriptionRequest(offerId, isReactivationAdd);
        }

        /// <summary>
        /// See <see cref="Operation.OperationPath" />
        /// </summary>
        protected override string OperationPath
        {
            get { return "service/subscription/1/updatesub"; }
        }

        /// <summary>
        /// See <see cref="PostOperation{T}.GetDataStreamToSend" />
        /// </summary>
        protected override Stream GetDataStreamToSend()
        {
            return _request.GetSerializedStream();
        }

        /// <summary>
        /// See <see cref="PostOperation{T}.GetOnSuccessInvalidatableLibraryItemTypes()" />
        /// </summary>
        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.None;
        }

        /// <summary>
        /// See <see cref="Op.ParseResult"/>.
        /// </summary>
        /// <param name="xDocument"></param>
        /// <param name="statusCode"></param>
        /// <returns></returns>
        protected override async Task ParseResult(XDocument xDocument, HttpStatusCode statusCode)
        {
            // An XML body marks the operation as succeeded even when it cannot be parsed. Callers
            // must inspect Result.StatusCode and StatusMessage to learn the outcome.
            try
            {
                Result = await Parse<ResponseStatus>(xDocument);
            }
            catch (Exception ex)
            {
                // On a parse failure, the HTTP status and the exception text become the result, so
                // callers still receive a non-null Result.
                Result = new ResponseStatus { StatusCode = statusCode.ToString(), StatusMessage = ex.ToString() };
            }
            finally
            {
                // Cannot really track success or failure here
                Succeeded = true;
            }
        }

        /// <summary>
        /// See <see cref="Op.ParseResult"/>.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="statusCode"></param>
        /// <returns></returns>
        protected override Task ParseResult(string text, HttpStatusCode statusCode)
        {
            // A plain-text body has no status details, so success rests only on an HTTP 200
            // response.
            Result = new ResponseStatus { StatusCode = statusCode.ToString() };
            Succeeded = statusCode == HttpStatusCode.OK;
            return Task.FromResult(0);
        }
    }
}
