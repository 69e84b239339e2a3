/*
 * Requests email validation status from the Fulcrum endpoint; the path is rebuilt from Email on
 * every read, so a later Email change alters it and a null Email ends it in a slash.
 */
using Ixnotia.Locker.Models.Account;

namespace Ixnotia.Locker.Api.Account
{
    public class GetCheckEmailValidationStatus : GetOperation<EmailValidationStatusResponse>
    {
        public string Email { get; set; }
        public GetCheckEmailValidationStatus(string email) : base(Endpoints.Fulcrum)
        {
            Email = email;
        }

        protected override string OperationPath
        {
            get
            {
                return string.Format("idm/account/management/emailvalidationstatus/{0}", Email);
            }
        }
    }
}
