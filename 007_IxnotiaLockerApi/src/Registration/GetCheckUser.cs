/*
 * Checks the user against the registration endpoint as a GET with authorization switched off.
 */
using Ixnotia.Locker.Models.Security;

namespace Ixnotia.Locker.Api.Registration
{
    public class GetCheckUser : GetOperation<CheckUserResponse>
    {
        public GetCheckUser() : base(Endpoints.Registration)
        {
            RequiresAuthorization = false;
        }

        protected override void DecorateRequest()
        {
            base.DecorateRequest();

            // Applied after the base decoration so the XML Accept value takes effect.
            Request.Accept = "application/xml";
        }

        protected override string OperationPath
        {
            get { return "registration/3s/checkuser"; }
        }        
    }
}
