using System;
using System.Linq;
using System.IO.IsolatedStorage;


namespace telneLia.Common_Classes
{
    /// <summary>
    /// Reads and writes app settings in IsolatedStorageSettings.ApplicationSettings, falling back
    /// to the constants below when a key has never been stored.
    /// </summary>
    public class SettingsURL
    {
        public SettingsURL()
        {
            settings = IsolatedStorageSettings.ApplicationSettings;
        }

        /// <summary>
        /// Returns true only when the key is new or the stored value differs. The property setters
        /// update the matching webServiceURL field and save only on true.
        /// </summary>
        public bool AddOrUpdateValue(string Key, Object value)
        {
            bool valueChanged = false;

            // If the key exists
            if (settings.Contains(Key))
            {
                // If the value has changed
                if (settings[Key] != value)
                {
                    // Store the new value
                    settings[Key] = value;
                    valueChanged = true;
                }
            }
            // Otherwise create the key.
            else
            {
                // Add is only reached for a missing key, so it cannot hit a duplicate.
                settings.Add(Key, value);
                valueChanged = true;
            }
            return valueChanged;
        }

        /// <summary>
        /// A missing key gives defaultValue. A stored value of another type throws
        /// InvalidCastException, so each key must always be written and read with the same T.
        /// </summary>
        public T GetValueOrDefault<T>(string Key, T defaultValue)
        {
            T value;

            if (settings.Contains(Key))
            {
                value = (T)settings[Key];
            }
            else
            {
                value = defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Writes the settings to isolated storage now. The setters call it after each change so
        /// the value is on disk before the app can be closed.
        /// </summary>
        public void Save()
        {
            settings.Save();
        }
        // Our settings
        const string WebServiceUrlKeyName = "WebServiceUrlSetting";
        /// <summary>
        /// These strings are the keys on disk. Changing one loses what was saved under the old
        /// string, even where it differs from the constant name.
        /// </summary>
        const string MobNavPrefixKeyName = "MobNavPrefixSetting";
        const string EcomPrefixKeyName = "EscomPrefixSetting";
        const string SupportPrefixKeyName = "SupportPrefixSetting";
        const string ShopPrefixKeyName = "ShopPrefixSetting";
        const string GophonePrefixKeyName = "GophonePrefixSetting";
        const string DSSPrefixKeyName = "DSSPrefixSetting";
        const string ContactUrlKeyName = "ContactUrlSetting";
        const string FeedbackEmailAddrKeyName = "FeedbackEmailAddrSetting";
        const string CysarexDCSSIPKeyName = "CysarexDCSSIPSetting";
        const string AppVersionKeyName = "AppVersionSetting";
        const string AppVersionViewableKeyName = "AppVersionViewableSetting";
        const string VersionCodeKeyNameKeyName = "VersionCodeSetting";
        const string AutoLogoutTimeoutKeyName = "AutoLogoutTimeoutSetting";
        const string IsProducctionKeyName = "IsProductionSetting";

        /// <summary>
        /// Defaults are returned only while a key is absent. They are never written to storage
        /// unless a setter is called.
        /// </summary>
        const string WebServiceSettingDefault = "https://m.portal.example";
        const string MobNavPrefixSettingDefault = "https://m.portal.example";
        const string EcomPrefixSettingDefault = "https://m.portal.example";
        const string SupportPrefixSettingDefault = "https://m.portal.example";
        const string ShopPrefixSettingDefault = "https://m.portal.example";
        const string GoPhonePrefixSetttingDefault = "https://www.prepaid.example/websc/login.html";
        const string ContactUrlSettingDefault = "https://www.portal.example/contactus/mobile.html";
        const string FeedbackEmailSAddrSettingDefault = "customercare@portal.example";
        const string CysarexDCSSIPSettingDefault = "YOUR_CYSAREX_DCSSIP";
        const string AppVersionSettingDefault = "4.3.1";
        const string AppVersionViewableSettingDefault = "4.3.1";
        const string VersionCodeSettingDefault = "YOUR_VERSION_CODE";
        /// <summary>
        /// Stored as an int, so it must be read back with GetValueOrDefault&lt;int&gt;.
        /// </summary>
        const int AutoLogoutTimeoutSettingDefault = 660;
        const bool IsProductionSettingDefault = true;

        // Default for alias/aliasX
        const string CTNAliasTargetURLDefault = "https://login.portal.example";
        /// <summary>
        /// The three alias values below have no storage key and no setter; their properties always
        /// return these constants.
        /// </summary>
        const string CTNAliasAppIDDefault = "YOUR_APP_ID";
        const string CTNAliasURLdefault = "https://auth.portal.example/commonLogin/igate_wam/multiLogin.do";

        // Clase property
        IsolatedStorageSettings settings;

        /// <summary>
        /// Property to get and set a Web Service URL Setting Key.
        /// </summary>
        public string WebServiceUrlSetting
        {
            get
            {
                return GetValueOrDefault<string>(WebServiceUrlKeyName, WebServiceSettingDefault);
            }
            set
            {
                // Only a new or changed value updates the cached field and is saved.
                if (AddOrUpdateValue(WebServiceUrlKeyName, value))
                {
                    lanmeVo.webServiceURL.WEB_SERVICE_URL = value;
                    // DSS_PREFIX follows the web service URL here, matching how webServiceURL sets
                    // it at startup. Keep the two in step.
                    lanmeVo.webServiceURL.DSS_PREFIX = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Property to get and set a Mobnav Prefix Setting Key.
        /// </summary>
        public string MobNavPrefixSetting
        {
            get
            {
                return GetValueOrDefault<string>(MobNavPrefixKeyName, MobNavPrefixSettingDefault);
            }
            set
            {
                // The same pattern holds for every setter below: store, copy into the matching
                // webServiceURL static, then save.
                if (AddOrUpdateValue(MobNavPrefixKeyName, value))
                {
                    lanmeVo.webServiceURL.MOBNAV_PREFIX = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Property to get and set an Ecom PrefixSetting Key.
        /// </summary>
        public string EcomPrefixSetting
        {
            get
            {
                return GetValueOrDefault<string>(EcomPrefixKeyName, EcomPrefixSettingDefault);
            }
            set
            {
                if (AddOrUpdateValue(EcomPrefixKeyName, value))
                {
                    lanmeVo.webServiceURL.ECOM_PREFIX = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Property to get and set a Support PrefixSetting Key.
        /// </summary>
        public string SupportPrefixSetting
        {
            get
            {
                return GetValueOrDefault<string>(SupportPrefixKeyName, SupportPrefixSettingDefault);
            }
            set
            {
                if (AddOrUpdateValue(SupportPrefixKeyName, value))
                {
                    lanmeVo.webServiceURL.SUPPORT_PREFIX = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Property to get and set a Shop PrefixSetting Key.
        /// </summary>
        public string ShopPrefixSetting
        {
            get
            {
                return GetValueOrDefault<string>(ShopPrefixKeyName, ShopPrefixSettingDefault);
            }
            set
            {
                if (AddOrUpdateValue(ShopPrefixKeyName, value))
                {
                    lanmeVo.webServiceURL.SHOP_PREFIX = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Property to get and set a GoPhone PrefixSetting Key.
        /// </summary>
        public string GophonePrefixSetting
        {
            get
            {
                return GetValueOrDefault<string>(GophonePrefixKeyName, GoPhonePrefixSetttingDefault);
            }
            set
            {
                if (AddOrUpdateValue(GophonePrefixKeyName, value))
                {
                    lanmeVo.webServiceURL.GOPHONE_PREFIX = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Property to get and set a Contact Url Setting Key.
        /// </summary>
        public string ContactUrlSetting
        {
            get
            {
                return GetValueOrDefault<string>(ContactUrlKeyName, ContactUrlSettingDefault);
            }
            set
            {
                if (AddOrUpdateValue(ContactUrlKeyName, value))
                {
                    lanmeVo.webServiceURL.CONTACT_URL = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Property to get and set a Feedback Email Address Setting Key.
        /// </summary>
        public string FeedbackEmailAddrSetting
        {
            get
            {
                return GetValueOrDefault<string>(FeedbackEmailAddrKeyName, FeedbackEmailSAddrSettingDefault);
            }
            set
            {
                if (AddOrUpdateValue(FeedbackEmailAddrKeyName, value))
                {
                    lanmeVo.webServiceURL.FEEDBACK_EMAIL_ADDR = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Property to get and set a Cysarex DCSSIP Setting Key.
        /// </summary>
        public string CysarexDCSSIPSetting
        {
            get
            {
                return GetValueOrDefault<string>(CysarexDCSSIPKeyName, CysarexDCSSIPSettingDefault);
            }
            set
            {
                if (AddOrUpdateValue(CysarexDCSSIPKeyName, value))
                {
                    lanmeVo.webServiceURL.CYSAREX_DCSSIP = value;
                    Save();
                }
            }
        }
 
        /// <summary>
        /// Property to get and set an App Version Setting Key.
        /// </summary>
        public string AppVersionSetting
        {
            get
            {
                return GetValueOrDefault<string>(AppVersionKeyName, AppVersionSettingDefault);
            }
            set
            {
                if (AddOrUpdateValue(AppVersionKeyName, value))
                {
                    lanmeVo.webServiceURL.APP_VERSION = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Property to get and set an App Version Viewable Setting Key.
        /// </summary>
        public string AppVersionViewableSetting
        {
            get
            {
                return GetValueOrDefault<string>(AppVersionViewableKeyName, AppVersionViewableSettingDefault);
            }
            set
            {
                if (AddOrUpdateValue(AppVersionViewableKeyName, value))
                {
                    lanmeVo.webServiceURL.APP_VERSION_VIEWABLE = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Property to get and set an Version Code Setting Key.
        /// </summary>
        public string VersionCodeSetting
        {
            get
            {
                return GetValueOrDefault<string>(VersionCodeKeyNameKeyName, VersionCodeSettingDefault);
            }
            set
            {
                if (AddOrUpdateValue(VersionCodeKeyNameKeyName, value))
                {
                    lanmeVo.webServiceURL.VERSION_CODE = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Property to get and set an Automatic Logout Timeout Setting Key.
        /// </summary>
        public int AutoLogoutTimeoutSetting
        {
            get
            {
                return GetValueOrDefault<int>(AutoLogoutTimeoutKeyName, AutoLogoutTimeoutSettingDefault);
            }
            set
            {
                if (AddOrUpdateValue(AutoLogoutTimeoutKeyName, value))
                {
                    // Touching webServiceURL here runs its static initializer the first time. That
                    // initializer reads the value already stored above.
                    lanmeVo.webServiceURL.AUTO_LOGOUT_TIMEOUT = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Property to get and set an Whether the current app is 'production' (vs. test/udev).
        /// </summary>
        public bool IsProductionSetting
        {
            get
            {
                return GetValueOrDefault<bool>(IsProducctionKeyName, IsProductionSettingDefault);
            }
            set
            {
                // The value is compared and stored boxed as a bool under the "IsProductionSetting"
                // key.
                if (AddOrUpdateValue(IsProducctionKeyName, value))
                {
                    lanmeVo.webServiceURL.IS_PRODUCTION = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Property to get the value of the CT Alias URL.
        /// </summary>
        public string CTNAliasURL
        {
            // Constant; no stored value can override it.
            get
            {
                return CTNAliasURLdefault;
            }
        }

        /// <summary>
        /// Property to get the value  of the CT Alias Target URL;
        /// </summary>
        public string CTNAliasTargetURL
        {
            get
            {
                return CTNAliasTargetURLDefault;
            }
        }

        /// <summary>
        /// Property to get the value of the CT Alias APPID;
        /// </summary>
        public string CTNAliasAppID
        {
            get
            {
                return CTNAliasAppIDDefault;
            }
        }

    }
}
