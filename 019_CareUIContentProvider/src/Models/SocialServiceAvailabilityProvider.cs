/*
 * Decides whether a social service should be shown by requesting a per-service address on the
 * social server, built from the application's territory and language. The public method maps a
 * SocialService value to one of three URL builders. Each builder passes its URL to the private
 * string overload. That overload sends the request without following redirects. It reports the
 * service as unavailable only when no response arrives or when the redirect target carries a
 * hiding marker.
 */
using CareUI.ContentProvider.Extensions;
using CareUI.ContentProvider.Providers.Interfaces;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace CareUI.ContentProvider.Models
{
    public enum SocialService
    {
        Facebook = 0,
        NokiaDiscussions = 1,
        Twitter = 2
    }
    public enum SocialServiceStatus
    {
        Available = 0,
        Unavailable = 1
    }
}

namespace CareUI.ContentProvider.Providers
{
    public class SocialServiceAvailabilityProvider : ISocialServiceAvailability
    {
        //---------------------------------------------------------------
        #region Private Attributes

        IServerSettings _serverSettings;

        IApplicationCulture _applicationCulture;
        IWebFactory _webFactory;
        #endregion
        //---------------------------------------------------------------
        #region Constructor

        public SocialServiceAvailabilityProvider(IServerSettings serverSettings, IApplicationCulture applicationCulture, IWebFactory webFactory)
        {
            _serverSettings = serverSettings;
            _applicationCulture = applicationCulture;
            _webFactory = webFactory;
        }

        #endregion

        #region Supported APIs

        /// <summary>
        /// A value outside the three listed members leaves toReturn null, so null is returned in
        /// place of a task. Each listed member starts its request as soon as this method is called.
        /// </summary>
        public Task<bool> GetServiceAvailability(CareUI.ContentProvider.Models.SocialService service)
        {
            Task<bool> toReturn = null;
            switch (service)
            {
                case CareUI.ContentProvider.Models.SocialService.Facebook:
                    toReturn = GetFacebookAvailability();
                    break;

                case CareUI.ContentProvider.Models.SocialService.NokiaDiscussions:
                    toReturn = GetNokiaDiscussionsAvailability();
                    break;

                case CareUI.ContentProvider.Models.SocialService.Twitter:
                    toReturn = GetTwitterAvilability();
                    break;
            }
            return toReturn;
        }
        #endregion

        #region Private methods

        private Task<bool> GetNokiaDiscussionsAvailability()
        {
            // SocialServer is joined by plain concatenation, so it must end in '/'. Only the
            // territory is lower-cased: territory "GB" and language "en" give "?slc=gb&sll=en".
            // This path alone has the extra "device/" segment.
            var url = _serverSettings.SocialServer + "device/indevice/discussions?slc=" + _applicationCulture.Territory.ToLower() + "&sll=" + _applicationCulture.Language;
            return GetServiceAvailability(url);
        }

        private Task<bool> GetTwitterAvilability()
        {
            var url = _serverSettings.SocialServer + "indevice/twitter?slc=" + _applicationCulture.Territory.ToLower() + "&sll=" + _applicationCulture.Language;
            return GetServiceAvailability(url);
        }

        private Task<bool> GetFacebookAvailability()
        {
            var url = _serverSettings.SocialServer + "indevice/facebook?slc=" + _applicationCulture.Territory.ToLower() + "&sll=" + _applicationCulture.Language;
            return GetServiceAvailability(url);
        }

        /// <summary>
        /// Returns false when there is no response at all, and false when the Location header
        /// contains "hidemenuitem". Any other response, including error statuses, returns true.
        /// </summary>
        private async Task<bool> GetServiceAvailability(string url)
        {
            // The cast holds for http and https URLs, for which WebRequest.Create yields an
            // HttpWebRequest. Creating the request through the factory lets the factory's Dispose
            // abort it while it is pending.
            var request = (HttpWebRequest)_webFactory.GetHttpWebRequest(new System.Uri(url));
            // With redirects off, the 3xx response itself reaches the checks below together with
            // its Location header. If redirects were followed, the headers of the final page would
            // be seen instead.
            request.AllowAutoRedirect = false;
            // Called by name: the framework's own GetResponseAsync would otherwise be bound, which
            // throws where this one gives the error's response, or null when there is none.
            var response = (await HttpExtensions.GetResponseAsync(request));
            if (response == null)
                return false;
            // Checking AllKeys first keeps the Contains call away from a null value when the
            // header is missing. Both the key match and the marker search are case-sensitive.
            if (response.Headers.AllKeys.Contains("Location")) 
                    if (response.Headers["Location"].Contains("hidemenuitem"))
                        return false;
            return true;
        }

        #endregion
    }
}
