/*
 * Holds compile-time constants for talnono service calls: endpoint addresses, client name and
 * version strings, a response marker and two cache lifetimes. Each endpoint is BaseURL with a path
 * appended, so changing BaseURL moves every derived endpoint together. TalnonoService inserts the
 * name, platform and version strings unescaped into the application and device sections.
 */
using System;

namespace FenreVo.Services
{
    public class TalnonoServiceConstants
    {
        internal const String BaseURL = "https://services.newsstand.example:443";

        /// <summary>
        /// Bracketed tokens such as [productId] and [email] are literal text, and nothing here
        /// substitutes them.
        /// </summary>
        internal const String DefaultShopURL = "https://www.newsstand.example/mobile/smartphone/checkout/win8/payment-select.jsp?productId=[productId]&skuId=[skuID]&categoryId=[categoryId]&em=[email]&pid=300101&udid=[userDeviceId]";

        /// <summary>
        /// A const concatenation is evaluated at compile time, so each endpoint is a single full
        /// address string.
        /// </summary>
        internal const String ConfigurationURL = TalnonoServiceConstants.BaseURL + "/newsstandServices/configuration";
        internal const String AuthenticateUserURL = TalnonoServiceConstants.BaseURL + "/newsstandServices/authenticateUser";
        internal const String ForgotPasswordURL = TalnonoServiceConstants.BaseURL + "/newsstandServices/forgotPasswordService";
        internal const String RegisterUserURL = TalnonoServiceConstants.BaseURL + "/newsstandServices/registerUser";
        internal const String ChangePasswordURL = TalnonoServiceConstants.BaseURL + "/newsstandServices/changePassword";

        internal const String LibraryServiceURL = TalnonoServiceConstants.BaseURL + "/newsstandServices/libraryService";
        internal const String IssueDataRequestURL = TalnonoServiceConstants.BaseURL + "/newsstandServices/issueData";
        internal const String ExcerptDataRequestURL = TalnonoServiceConstants.BaseURL + "/newsstandServices/excerptData";
        internal const String IssueDownloadNotificationURL = TalnonoServiceConstants.BaseURL + "/newsstandServices/issueDownloadNotification";

        internal const String ExploreServiceURL = TalnonoServiceConstants.BaseURL + "/newsstandServices/explore";
        internal const String ShopServiceURL = TalnonoServiceConstants.BaseURL + "/newsstandServices/shop";
        /// <summary>
        /// Unlike the other endpoints, this is a composite-format template whose {0}, {1} and {2}
        /// fill the newsstandId, appId and query parameters, so it has to go through string.Format
        /// before use.
        /// </summary>
        internal const String SearchServiceURL = TalnonoServiceConstants.BaseURL + "/newsstandServices/catalog/titleSearch?newsstandId={0}&appId={1}&query={2}";

        internal const String ExistingAccessCheckURL = TalnonoServiceConstants.BaseURL + "/newsstandServices/existingAccessCheck";

        /// <summary>
        /// Used as the applicationName only when no OEM application name is set in settings.
        /// </summary>
        internal const String ApplicationName = "Win 8 Phone Reader";
        /// <summary>
        /// Sent twice in every application section, as applicationVersion and as the application
        /// entry in the versions list.
        /// </summary>
        internal const String ApplicationVersion = "0.9";
        /// <summary>
        /// Inserted unescaped into every device section, so it must stay free of XML special
        /// characters.
        /// </summary>
        internal const String PlatformDescription = "Win 8 Phone";
        internal const String ReaderVersion = "1.2";
        internal const String SecurityVersion = "1.0";

        internal const String ApplicationBuild = "0.9.925";

        internal const String APP_VERSION_NOT_SUPPORTED = "APP_VERSION_NOT_SUPPORTED";
        internal const Int32 CACHE_IMAGES_EXPIRYTIME = 10080;
        internal const Int32 CACHE_WSRESPONSE_EXPIRYTIME = 60;

        internal const String AUTO_UPDATE_URL= "http://imgs.newsstand.example/win7-reader/update/UpdateVersion.xml";
       
    }
}
