/*
 * Keeps the app's service URLs, prefixes, version strings and session values as public static
 * fields. Each field reads its value once, when the type initializes, through a property of a
 * shared SettingsURL, which returns the stored value from isolated storage or a built-in default.
 * Later changes reach these fields only through the SettingsURL setters, which save the new value
 * and write it back to the matching field here.
 */
using System;
using telneLia.Common_Classes;

namespace lanmeVo
{
    public class webServiceURL
    {
        /// <summary>
        /// Static initializers run in textual order, so this instance is ready before the field
        /// initializers below call the set* readers.
        /// </summary>
        static SettingsURL settings = new SettingsURL();

        // Set the URL Property based upon the Key setting in the 
        // isolated storage area.
        static string setWebServiceUrl()
        {
            return settings.WebServiceUrlSetting;
        }

        static string setMobNavPrefix()
        {
            return settings.MobNavPrefixSetting;
        }

        static string setEcomPrefix()
        {
            return settings.EcomPrefixSetting;
        }

        static string setSupportPrefix()
        {
            return settings.SupportPrefixSetting;
        }

        static string setShopPrefix()
        {
            return settings.ShopPrefixSetting;
        }

        static string setGophonePrefix()
        {
            return settings.GophonePrefixSetting;
        }

        static string setContactUrl()
        {
            return settings.ContactUrlSetting;
        }

        static string setFeedbackEmailAddr()
        {
            return settings.FeedbackEmailAddrSetting;
        }

        static string setCysarexDCSSIP()
        {
            return settings.CysarexDCSSIPSetting;
        }
        static string setAppVersion()
        {
            return settings.AppVersionSetting;
        }

        static string setAppVersionViewable()
        {
            return settings.AppVersionViewableSetting;
        }

        static string setVersionCode()
        {
            return settings.VersionCodeSetting;
        }

        static int setAutoLogoutTimeout()
        {
            return settings.AutoLogoutTimeoutSetting;
        }

        static bool setIsProduction()
        {
            return settings.IsProductionSetting;
        }


        /// <summary>
        /// WEB_SERVICE_URL falls back to the SettingsURL default when the key has never been
        /// stored.
        /// </summary>
        public static string WEB_SERVICE_URL = setWebServiceUrl();
        public static string MOBNAV_PREFIX = setMobNavPrefix();
        public static string ECOM_PREFIX = setEcomPrefix();
        public static string SUPPORT_PREFIX = setSupportPrefix();
        public static string SHOP_PREFIX = setShopPrefix();
        public static string GOPHONE_PREFIX = setGophonePrefix();
        public static string DSS_PREFIX = WEB_SERVICE_URL;
        public static string CONTACT_URL = setContactUrl();
        public static string FEEDBACK_EMAIL_ADDR = setFeedbackEmailAddr();
        public static string CYSAREX_DCSSIP = setCysarexDCSSIP();
        public static string APP_VERSION = setAppVersion();
        public static string APP_VERSION_VIEWABLE = setAppVersionViewable();
        public static string VERSION_CODE = setVersionCode();
        /// <summary>
        /// With no stored value this is 660. The code does not state the unit.
        /// </summary>
        public static int AUTO_LOGOUT_TIMEOUT = setAutoLogoutTimeout();
        /// <summary>
        /// Defaults to true when no value has been stored.
        /// </summary>
        public static bool IS_PRODUCTION = setIsProduction();

        // CT/Alias settings
        public static string CTN_ALIAS_TARGET_URL = settings.CTNAliasTargetURL;
        /// <summary>
        /// The alias values come from constants in SettingsURL and are never read from storage.
        /// </summary>
        public static string CTN_ALIAS_APP_ID = settings.CTNAliasAppID;

        // URL for the login page for Type 3 users
        public static string CTN_ALIAS_COMPLETE_URL = settings.CTNAliasURL;
    }
}
