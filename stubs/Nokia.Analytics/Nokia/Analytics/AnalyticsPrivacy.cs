// Replaces the usage-analytics SDK's AnalyticsPrivacy: the application's consent and the central configuration flags.
using System;

namespace Nokia.Analytics
{
    public sealed class AnalyticsPrivacy
    {
        internal AnalyticsPrivacy()
        {
            ApplicationSpecificConsent = AnalyticsConsentStatus.NotAsked;
        }

        [Flags]
        public enum ConfigurationFlags
        {
            None = 0,
            CentralConsentAllowed = 1,
            WindowsPhoneProvidedCollectionConsent = 2,
            OptOut = 4
        }

        public AnalyticsConsentStatus ApplicationSpecificConsent { get; set; }

        /// <summary>No central consent is configured on this device.</summary>
        public ConfigurationFlags Configuration
        {
            get { return ConfigurationFlags.None; }
        }

        internal bool Denied
        {
            get { return ApplicationSpecificConsent == AnalyticsConsentStatus.ConsentUserDenied || ApplicationSpecificConsent == AnalyticsConsentStatus.OptedOut; }
        }
    }
}
