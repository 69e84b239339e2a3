/*
 * Posts an add-subscription request to the registration endpoint, optionally handing
 * reauthorization credentials to the base class. After a successful response it flags the default
 * session for re-authentication, and success marks Account for invalidation.
 */
using Ixnotia.Locker.InvalidatableItems;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.Models.Registration;

namespace Ixnotia.Locker.Api.Registration
{
    public class PostAddSub : PostOperation<AddSubscriptionResponse> 
    {
        private readonly ReauthorizationCredentials _reauthorizationCredentials;
        private readonly AddSubscriptionRequest _request = new AddSubscriptionRequest();

        public PostAddSub(ReauthorizationCredentials reauthorizationCredentials = null) : base(Endpoints.Registration)
        {
            _reauthorizationCredentials = reauthorizationCredentials;
        }

        protected override System.IO.Stream GetDataStreamToSend()
        {
            return _request.GetSerializedStream();
        }

        protected override string OperationPath
        {
            get
            {
                return "registration/3s/addsub";
            }
        }

        protected override ReauthorizationCredentials ReauthorizationCredentials 
        { 
            get { return _reauthorizationCredentials; } 
        }

        protected override Task PostProcessResponseSuccess()
        {
            // Marks the shared default session as needing re-authentication; the completed task
            // only satisfies the Task signature.
            Operation.DefaultSession.MustReAuthenticate = true;
            return Task.FromResult(0);
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.Account;
        }

        /// <summary>
        /// When an Error exists, its code alone decides. Otherwise the result's status code is
        /// checked, so code 811 gives true on either path, and a missing Result gives false.
        /// </summary>
        public bool UsageQuotaIsGreaterThanTheNewQuota
        {
            get 
            {
                if (Error != null)
                    return Error.Code == "811";

                return Result != null && Result.ResponseStatus.StatusCode == "811";
            }
        }
    }
}
