/*
 * Names the primary email address request: the Fulcrum endpoint, fixed path
 * idm/account/userprofile/userprimaryemailaddress with no parameters, and
 * GetUserPrimaryEmailAddressResponse as result type.
 */
using Ixnotia.Locker.Models.Account;

namespace Ixnotia.Locker.Api.Account
{
    public class GetUserPrimaryEmailAddress : GetOperation<GetUserPrimaryEmailAddressResponse>
    {
        public GetUserPrimaryEmailAddress()
            :base(Endpoints.Fulcrum)
        {
            
        }

        protected override string OperationPath{
            get{return "idm/account/userprofile/userprimaryemailaddress";}
        }
    }
}
