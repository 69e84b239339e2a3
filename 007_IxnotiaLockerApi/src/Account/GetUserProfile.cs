/*
 * Names the user profile request: the Fulcrum endpoint, which GetUriBase maps to the identity base
 * URI, fixed path idm/account/userprofile, and GetUserProfileResponse as result type.
 */
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Account;

namespace Ixnotia.Locker.Api.Account
{
    public class GetUserProfile : GetOperation<GetUserProfileResponse>
    {
        public GetUserProfile()
            : base(Endpoints.Fulcrum)
        {
        }

        protected override string OperationPath
        {
            get
            {
                return "idm/account/userprofile";
            }
        }
    }
}
