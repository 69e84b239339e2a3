/*
 * Requests one ad by posting a form-encoded query through the repository and parses the XML reply
 * into an AdDefinition. The site, partner and version values from the constructor go out as form
 * parameters on every request. Fixed parameters ask for an XML response with XHTML.
 */
namespace velneNex.Umbrella.Utilities.Ads.Providers
{
    using System.Net;
    using velneNex.Umbrella.Extensions;
    using velneNex.Umbrella.Utilities.Core.Ads;
    using velneNex.Umbrella.Utilities.Core.Ads.Entity;
    using velneNex.Umbrella.Web.Query;

    public class AdMarvelProvider : IAdsProvider
    {
        private readonly string _siteId;
        private readonly string _partnerId;
        private readonly string _version;
        public IRepository Repository { get; set; }

        public AdMarvelProvider(IRepository repository, string siteId, string partnerId, string version)
        {
            _siteId = siteId;
            _partnerId = partnerId;
            _version = version;

            Repository = repository;
        }

        public IAsyncValue<AdDefinition> GetAd()
        {
            const string userAgent = "Mozilla/5.0 (compatible; MSIE 9.0; Windows Phone OS 7.5; Trident/5.0; IEMobile/9.0; Microsoft)";
            return Repository.Post(
                null,
                "application/x-www-form-urlencoded")
                .Param("site_id", _siteId)
                .Param("partner_id", _partnerId)
                .Param("timeout", "15")
                .Param("version", _version)
                .Param("target_params", "RESPONSE_TYPE=>xml_with_xhtml")
                .Param("phone_headers", "HTTP_USER_AGENT=>{0}".InvariantCultureFormat(HttpUtility.UrlEncode(userAgent)))
                .Header("User-Agent", userAgent)
                .ToQuery()
                .DeserializeAdDefinition();
        }
    }
}
