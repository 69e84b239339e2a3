using System;
using System.Globalization;
using Drive.Entities;
using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// The user's settings and the first-run steps done, in the settings storage; "online" and
    /// "myRouteUserEnabled" are the keys the commute agent reads too.
    /// </summary>
    public class AppSettingsService : IAppSettingsService
    {
        private readonly ISettingsStorageService storage;

        public event EventHandler<EventArgs> UnitsChanged;
        public event EventHandler<EventArgs> LocationEnabledChanged;
        public event EventHandler<EventArgs> OnlineChanged;
        public event EventHandler<EventArgs> AnalyticsEnabledChanged;
        public event EventHandler<EventArgs> MyRouteUserEnabledChanged;

        public AppSettingsService(ISettingsStorageService storage)
        {
            this.storage = storage;
        }

        /// <summary>Metric unless the phone's region uses miles (United States: US imperial, United Kingdom: UK imperial).</summary>
        public UnitSystem Unit
        {
            get
            {
                string region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
                var fallback = region == "US" ? UnitSystem.ImperialUS : region == "GB" ? UnitSystem.ImperialUK : UnitSystem.Metric;
                return (UnitSystem)storage.GetValueOrDefault("unit", (int)fallback);
            }
            set { Set("unit", (int)value, UnitsChanged); }
        }

        public bool IsMetric { get { return Unit == UnitSystem.Metric; } }
        public bool Online { get { return Get("online", true); } set { Set("online", value, OnlineChanged); } }
        public bool LocationEnabled { get { return Get("locationEnabled", true); } set { Set("locationEnabled", value, LocationEnabledChanged); } }
        public bool GPSPowerSavingEnabled { get { return Get("gpsPowerSaving", false); } set { Set("gpsPowerSaving", value, null); } }
        public bool TermsAndConditionsAccepted { get { return Get("termsAccepted", false); } set { Set("termsAccepted", value, null); } }
        public bool AnalyticsEnabled { get { return Get("analyticsEnabled", false); } set { Set("analyticsEnabled", value, AnalyticsEnabledChanged); } }
        public bool MyCarLocationInfoShown { get { return Get("myCarLocationInfoShown", false); } set { Set("myCarLocationInfoShown", value, null); } }
        public bool FTUSignInPageShown { get { return Get("ftuSignInPageShown", false); } set { Set("ftuSignInPageShown", value, null); } }
        public bool FTUVoiceDownloadDone { get { return Get("ftuVoiceDownloadDone", false); } set { Set("ftuVoiceDownloadDone", value, null); } }
        public bool FTUNavigationLicenseShown { get { return Get("ftuNavigationLicenseShown", false); } set { Set("ftuNavigationLicenseShown", value, null); } }
        public bool RunningInBackground { get; set; }
        public string SavedAccountId { get { return storage.GetValueOrDefault<string>("savedAccountId"); } set { storage.AddOrUpdateValue("savedAccountId", value); } }
        public bool AllowPartiallyNavigationAlways { get { return Get("allowPartiallyNavigationAlways", false); } set { Set("allowPartiallyNavigationAlways", value, null); } }
        public bool MyRouteUserEnabled { get { return Get("myRouteUserEnabled", true); } set { Set("myRouteUserEnabled", value, MyRouteUserEnabledChanged); } }
        public bool MyRouteFTUIntroDone { get { return Get("myRouteFTUIntroDone", false); } set { Set("myRouteFTUIntroDone", value, null); } }
        public bool MyRouteFTUSetupDone { get { return Get("myRouteFTUSetupDone", false); } set { Set("myRouteFTUSetupDone", value, null); } }
        public bool MyRouteFTUPinToStartDone { get { return Get("myRouteFTUPinToStartDone", false); } set { Set("myRouteFTUPinToStartDone", value, null); } }
        public bool IsAutoSyncEnabled { get { return Get("autoSync", true); } set { Set("autoSync", value, null); } }

        public DateTime? LastCommuteSync
        {
            get { long ticks = storage.GetValueOrDefault("lastCommuteSync", 0L); return ticks == 0 ? (DateTime?)null : new DateTime(ticks); }
            set { storage.AddOrUpdateValue("lastCommuteSync", value.HasValue ? value.Value.Ticks : 0L); }
        }

        private bool Get(string key, bool defaultValue)
        {
            return storage.GetValueOrDefault(key, defaultValue);
        }

        private void Set(string key, object value, EventHandler<EventArgs> changed)
        {
            if (storage.AddOrUpdateValue(key, value) && changed != null)
                changed(this, EventArgs.Empty);
        }
    }
}
