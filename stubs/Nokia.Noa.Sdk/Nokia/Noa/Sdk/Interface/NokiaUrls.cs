// Stands in for the account sign-in SDK's NokiaUrls: the service's legal links.
namespace Nokia.Noa.Sdk.Interface
{
    public class NokiaUrls
    {
        public string TermsOfServiceUrl { get; set; }

        public string PrivacyPolicyUrl { get; set; }
    }
}
