using System;
using System.IO;
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Account;

namespace Ixnotia.Locker.Api.Account
{
    /// <summary>
    /// Post XML to the server to send a validation email.
    /// </summary>
    public class PostSendValidationEmail : PostOperation<SendValidationEmailResponse>
    {
        //Stores the item to send
        private SendValidationEmailRequest _sendValidationEmailRequest;

        /// <summary>
        /// This operation will send an email to the specified email address to validate it
        /// </summary>
        public PostSendValidationEmail(SendValidationEmailRequest sendValidationEmailRequest) :
            base(Endpoints.accountmanager)
        {
            // Ensure that we were passed a request to send.
            if (sendValidationEmailRequest == null)
                throw new ArgumentNullException("SendValidationEmailRequest");

            // Store the given parameters.
            _sendValidationEmailRequest = sendValidationEmailRequest;

            // Set the ApplicationId property on the SendValidationEmailRequest object using the given parameters.
            if (string.IsNullOrEmpty(_sendValidationEmailRequest.AppId))
            {
                // An AppId set by the caller is kept. Only a null or empty one is filled from the
                // session configuration.
                _sendValidationEmailRequest.AppId = Session.ApiConfiguration.FulcrumExpectedAppId;
            }
        }

        /// <summary>
        /// See <see cref="Operation.OperationPath" />
        /// </summary>
        protected override string OperationPath
        {
            get { return "idm/account/management/sendvalidationemail"; }
        }

        /// <summary>
        /// Returns the data to send to the server
        /// </summary>
        protected override Stream GetDataStreamToSend()
        {
            // The request, including any AppId filled in by the constructor, is serialized again
            // on each call.
            return _sendValidationEmailRequest.GetSerializedStream();
        }

        /// <summary>
        /// See <see cref="PostOperation{T}.GetOnSuccessInvalidatableLibraryItemTypes()"/>.
        /// </summary>
        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            // Sending an email changes no cached library items, so nothing is invalidated.
            return ItemType.None;
        }
    }
}
