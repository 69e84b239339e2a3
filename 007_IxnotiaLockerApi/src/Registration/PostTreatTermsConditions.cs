/*
 * Accepts the terms identified by a tc id by posting a request whose action is fixed to Accept;
 * success marks Account for invalidation.
 */
using System.IO;
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Registration;

namespace Ixnotia.Locker.Api.Registration
{
    public class PostTreatTermsConditions : PostOperation<TreatTermsConditionsResponse>
    {
        TreatTermsConditionsRequest _request;

        public PostTreatTermsConditions(string tcId) : base(Endpoints.Registration)
        {
            _request = new TreatTermsConditionsRequest
                {
                    Action = "Accept",
                    TcId = tcId
                };
        }

        protected override System.IO.Stream GetDataStreamToSend()
        {
            return _request.GetSerializedStream();
        }

        protected override string OperationPath
        {
            get { return "registration/3s/treattc"; }
        }   
    
        /// <summary>
        /// Treats 200 or 226 in the response status as acceptance. It reads Result without a null
        /// check, so read it only after a Result has been parsed.
        /// </summary>
        public bool AcceptedOrPreviouslyAccepted
        {
            get { return Result.ResponseStatus.StatusCode == "200" || Result.ResponseStatus.StatusCode == "226"; }
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.Account;
        }
    }
}
