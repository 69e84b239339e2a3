/*
 * Implements IServerSettings by reading values from Application.Current.Resources on access,
 * casting each one to string, or to int for the page size. Members written as explicit interface
 * implementations can be reached only through an IServerSettings reference; the rest are public.
 * Two addresses are cached in fields after their first non-empty read, guarded by a static lock
 * that GetConfigResourceString also uses. That helper is the only lookup that checks the key and
 * the value's type first and returns null in place of throwing.
 */
using CareUI.ContentProvider.Providers.Interfaces;
using System;
using System.Windows;

namespace CareUI.ContentProvider.Providers
{
    public class ServerSettingsProvider : IServerSettings
    {
        #region Constructor

        public ServerSettingsProvider()
        {

        }

        #endregion

        #region Fields

        private readonly string KEY_YOUTUBE_FEEDLINK = "Youtube_Feedlink";

        bool? _isConnected = null;
        #endregion

        #region Properties

        /// <summary>
        /// Each getter reads the resource again on every call, and a value that is not a string
        /// makes the cast throw InvalidCastException.
        /// </summary>
        string IServerSettings.CCSQAServer { get { return (string)Application.Current.Resources["CCS_QA_Server"]; } }
        string IServerSettings.CCSServer { get { return (string)Application.Current.Resources["CCS_Server"]; } }
        string IServerSettings.CSSServerVersion { get { return (string)Application.Current.Resources["CCS_Server_Version"]; } }
        string IServerSettings.PushChannel { get { return (string)Application.Current.Resources["PUSH_CHANNEL_NAME"]; } }
        string IServerSettings.FAQQAServer { get { return (string)Application.Current.Resources["FAQ_QA_server"]; } }
        string IServerSettings.FAQServer { get { return (string)Application.Current.Resources["FAQ_server"]; } }
        string IServerSettings.FAQPublicKey { get { return (string)Application.Current.Resources["FAQ_publickey"]; } }
        string IServerSettings.FAQSecretKey { get { return (string)Application.Current.Resources["FAQ_secretkey"]; } }
        /// <summary>
        /// Unboxing needs a boxed int exactly; a string such as "20", or a null value, throws.
        /// </summary>
        int IServerSettings.FAQPageSize { get { return (int)Application.Current.Resources["FAQ_pageSize"]; } }
        string IServerSettings.SocialServer { get { return (string)Application.Current.Resources["Social_server"]; } }
        string IServerSettings.UpdateServer { get { return (string)Application.Current.Resources["Update_server"]; } }
        string IServerSettings.SupportServer { get { return (string)Application.Current.Resources["Support_server"]; } }

        /// <summary>
        /// These public members share their names with interface members, so they implement
        /// IServerSettings implicitly and can be reached either through the class or through the
        /// interface.
        /// </summary>
        public string AboutServiceTerms { get { return (string)Application.Current.Resources["AboutServiceTermsLink"]; } }
        public string AboutPrivacyPolicy { get { return (string)Application.Current.Resources["AboutPrivacyPolicyLink"]; } }
        public string WarrantyDetailsWithParam { get { return (string)Application.Current.Resources["WarrantyDetailsWithParam"]; } }
        public string WarrantyDetails { get { return (string)Application.Current.Resources["WarrantyDetails"]; } }
        public string WarrantyHowItWorksWithParam { get { return (string)Application.Current.Resources["WarrantyHowItWorksWithParam"]; } }
        public string MobileInsuranceContact { get { return (string)Application.Current.Resources["MobileInsuranceContact"]; } }
        public string WarrantyExtensionWithParam { get { return (string)Application.Current.Resources["WarrantyExtensionWithParam"]; } }
        public string WarrantyTermsAndConditionsWithParam { get { return (string)Application.Current.Resources["WarrantyTermsAndConditionsWithParam"]; } }
        public string WarrantyWithParam { get { return (string)Application.Current.Resources["WarrantyWithParam"]; } }

        string _mediaCoreFullServer = null;
        /// <summary>
        /// The value is cached after the first non-empty read; while the resource is missing or
        /// empty, every access reads it again. The check outside the lock returns a cached value
        /// without locking. Concurrent first reads may both assign, but both store the same
        /// resource value.
        /// </summary>
        public string MediaCoreFullServer
        {
            get
            {
                if (!string.IsNullOrEmpty(_mediaCoreFullServer))
                    return _mediaCoreFullServer;
                lock(_configLock)
                {
                    _mediaCoreFullServer = (string)Application.Current.Resources["CoremediaContentBaseFullUrlProd"];
                }
                return _mediaCoreFullServer;
            }
        }

        /// <summary>
        /// Goes through GetConfigResourceString, so a missing or non-string resource gives null
        /// rather than an exception, and the result is never cached.
        /// </summary>
        public string MediaCoreUpdateServer 
        { 
            get 
            {
                return GetConfigResourceString("CoremediaContentBaseUpdateUrlProd");
            } 
        }

        string _mediaCoreConfigServer = null;
        /// <summary>
        /// Uses the same caching pattern as MediaCoreFullServer, on the same shared lock.
        /// </summary>
        public string MediaCoreConfigServer { get { 
                if(!string.IsNullOrEmpty(_mediaCoreConfigServer))
                    return _mediaCoreConfigServer;
                lock(_configLock)
                {
                    _mediaCoreConfigServer = (string)Application.Current.Resources["CoremediaContentBaseConfigUrlProd"];
                }
                 return _mediaCoreConfigServer;
            } 
        }

        public string MediaCoreInfoServer { get { return (string)Application.Current.Resources["CoremediaContentBaseCareInfoProd"]; } }
        /// <summary>
        /// Not a resource lookup: always returns the same constant key.
        /// </summary>
        public string DateFormatKey { get { return "date_format"; } }
        public string MediaCoreInfoUpdateServer 
        { 
            get { return (string)Application.Current.Resources["CoremediaContentBaseUpdateCareInfoProd"]; } 
        }
        public string UserGuideDownloadServerQA { get { return (string)Application.Current.Resources["UserGuideDownloadServerQA"]; } }
        public string UserGuideDownloadServer { get { return (string)Application.Current.Resources["UserGuideDownloadServer"]; } }

        
        #endregion

        #region Private methods

        /// <summary>
        /// Static, so every instance shares it; both cached getters and GetConfigResourceString
        /// serialise on it.
        /// </summary>
        private static readonly object _configLock = new object();
        /// <summary>
        /// Returns the resource only when the key exists and holds a string; a missing key or a
        /// value of another type gives null. Doing the Contains test and the read under one lock
        /// keeps them together, but only with respect to other code that takes this lock.
        /// </summary>
        public static string GetConfigResourceString(string resourceName)
        {
            lock (_configLock)
            {
                if (Application.Current.Resources.Contains(resourceName) && Application.Current.Resources[resourceName] is string)
                {
                    return (string)Application.Current.Resources[resourceName];
                }
                return null;
            }
        }

        /// <summary>
        /// The resource key is spelled "DevQA", which differs in case from the property name.
        /// </summary>
        public string UserGuideDownloadServerDEVQA { get { return (string)Application.Current.Resources["UserGuideDownloadServerDevQA"]; } }
        #endregion

    }
}
