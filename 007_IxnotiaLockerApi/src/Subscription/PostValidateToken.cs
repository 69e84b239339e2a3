using System.IO;
using System.Net;
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Subscription;

namespace Ixnotia.Locker.Api.Subscription
{
    /// <summary>
    /// Post XML to validate the token of the current user.
    /// </summary>
    public class PostValidateToken : PostOperation<ValidateHashKeyResponse>
    {
        //Stores the credentials to use for validation
        private ValidateHashKeyRequest _validateHashKeyRequest;

        /// <summary>
        /// This operation validates the token of the current user
        /// </summary>
        public PostValidateToken(NetworkCredential credential) :
            base(Endpoints.idManager)
        {
            // Store the given parameters.
            _validateHashKeyRequest = new ValidateHashKeyRequest
            {
                UserId = credential.UserName,
                Password = credential.Password
            };
        }

        /// <summary>
        /// See <see cref="Operation.OperationPath" />
        /// </summary>
        protected override string OperationPath
        {
            // Credentials are sent in the XML body of the post rather than in the query string.
            get { return "service/identity/1/validatetoken"; }
        }

        /// <summary>
        /// Returns the data to send to the server
        /// </summary>
        protected override Stream GetDataStreamToSend()
        {
            return _validateHashKeyRequest.GetSerializedStream();
        }

        /// <summary>
        /// See <see cref="PostOperation{T}.GetOnSuccessInvalidatableLibraryItemTypes()" />
        /// </summary>
        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.None;
        }
    }
}
