/*
 * Names the server addresses, keys and links that the content provider reads.
 * ServerSettingsProvider implements it by looking up each value in the application's resource
 * dictionary.
 */
namespace CareUI.ContentProvider.Providers.Interfaces
{
    public interface IServerSettings
    {
        /// <summary>
        /// Unlike the other members, this is a key name; the implementation returns a fixed string.
        /// </summary>
        string DateFormatKey { get; }
        string CCSServer { get; }
        string CCSQAServer { get; }
        string CSSServerVersion { get; }
        string FAQServer { get; }
        string FAQQAServer { get; }
        string FAQPublicKey { get; }
        string FAQSecretKey { get; }
        /// <summary>
        /// The only non-string member; the implementation unboxes the resource as an int.
        /// </summary>
        int FAQPageSize { get; }
        /// <summary>
        /// Callers concatenate relative paths directly onto this value, so it needs a trailing
        /// slash.
        /// </summary>
        string SocialServer { get; }
        string UpdateServer { get; }
        string SupportServer { get; }

        // mediacore 
        string MediaCoreFullServer { get; }
        string MediaCoreUpdateServer { get; }
        string MediaCoreConfigServer { get; }

        string MediaCoreInfoServer { get; }
        string MediaCoreInfoUpdateServer { get; }

        string AboutServiceTerms { get; }
        string AboutPrivacyPolicy { get; }
        string WarrantyDetailsWithParam { get; }
        string WarrantyDetails { get; }
        string WarrantyHowItWorksWithParam { get; }
        string MobileInsuranceContact { get; }
        string WarrantyExtensionWithParam { get; }
        string WarrantyTermsAndConditionsWithParam { get; }
        string WarrantyWithParam { get; }

        //User guides
        string UserGuideDownloadServer { get; }
        string UserGuideDownloadServerQA { get; }
        string UserGuideDownloadServerDEVQA { get; }

        //Push channel Name
        string PushChannel { get; }
    }
}
