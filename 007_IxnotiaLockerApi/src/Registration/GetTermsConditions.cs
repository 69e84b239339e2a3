/*
 * Fetches terms and conditions in the current culture's language with authorization switched off.
 * By default it asks for the URL only; otherwise it asks for the full content.
 */
using System.Globalization;
using Ixnotia.Locker.Models.Registration;

namespace Ixnotia.Locker.Api.Registration
{
    public class GetTermsConditions : GetOperation<GetTermsConditionsResponse>
    {
        private readonly bool _urlOnly;

        public GetTermsConditions(bool urlOnly = true) : base(Endpoints.Registration)
        {
            _urlOnly = urlOnly;
            RequiresAuthorization = false;
        }

        protected override string OperationPath
        {
            get
            {
                // The culture is read each time the path is built; an English culture gives
                // registration/3s/gettc/en/url.
                return _urlOnly
                    ? string.Format("registration/3s/gettc/{0}/url", CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
                    : string.Format("registration/3s/gettc/{0}", CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            }
        }
    }
}
