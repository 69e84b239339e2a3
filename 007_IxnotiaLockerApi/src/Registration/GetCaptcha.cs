/*
 * Fetches a captcha from the registration endpoint as a GET with authorization switched off, and
 * parses the reply into an IdmGetCaptchaResponse.
 */
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Registration
{
    public class GetCaptcha : GetOperation<IdmGetCaptchaResponse>
    {
        public GetCaptcha() : base(Endpoints.Registration)
        {
            RequiresAuthorization = false;
        }

        protected override string OperationPath
        {
            get { return "registration/idm/getcaptcha"; }
        }
    }
}
