using System;
using Drive.Entities;

namespace Drive.Services.Interfaces
{
    /// <summary>
    /// User and app state settings; each Changed event fires when its matching setting is changed.
    /// </summary>
    public interface IAppSettingsService
    {
        event EventHandler<EventArgs> UnitsChanged;
        event EventHandler<EventArgs> LocationEnabledChanged;
        event EventHandler<EventArgs> OnlineChanged;
        event EventHandler<EventArgs> AnalyticsEnabledChanged;
        event EventHandler<EventArgs> MyRouteUserEnabledChanged;

        UnitSystem Unit { get; set; }

        bool Online { get; set; }
        /// <summary>
        /// Derived from Unit, so it has no setter.
        /// </summary>
        bool IsMetric { get; }
        bool LocationEnabled { get; set; }
        
        /// <summary>
        /// Separate from LocationEnabled, which switches positioning on or off as a whole.
        /// </summary>
        bool GPSPowerSavingEnabled { get; set; }

        /// <summary>
        /// The FTU flags below record first-time-use screens that have already been completed so
        /// they are not shown again.
        /// </summary>
        bool TermsAndConditionsAccepted { get; set; }

        bool AnalyticsEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the 
        /// app has shown alert about the drive car 
        /// location indicators (yellow shield at the map
        /// and the start 'button' on the car location site. 
        /// </summary>
        bool MyCarLocationInfoShown { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the sign in page has been shown.
        /// </summary>
        bool FTUSignInPageShown { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the voices have been downloaded.
        /// </summary>
        bool FTUVoiceDownloadDone { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the navigation license has been shown.
        /// </summary>
        bool FTUNavigationLicenseShown { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the app is running in the background.
        /// </summary>
        bool RunningInBackground { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the saved account id.
        /// </summary>
        string SavedAccountId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if NAVIGATION_ALLOW_PARTIALLY_SUPPORTED_COUNTRIES_ALWAYS is enabled.
        /// 
        /// This setting determines if navigation in non fully licensed countries is allowed.
        /// </summary>
        bool AllowPartiallyNavigationAlways { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if my route activation by the user is allowed.
        /// </summary>
        bool MyRouteUserEnabled { get; set; }

        /// <summary>
        /// Gets or sets the state of the following UIs:
        /// If my route is enabled
        /// FTU Activation screen is done
        /// </summary>
        bool MyRouteFTUIntroDone { get; set; }

        /// <summary>
        /// Gets or sets the state of the following UIs:
        /// FTU Setup success
        /// FTU Setup Failure
        /// </summary>
        bool MyRouteFTUSetupDone { get; set; }

        /// <summary>
        /// Gets or sets the state of the following UIs:
        /// Pin to Start checkbox screen
        /// </summary>
        bool MyRouteFTUPinToStartDone { get; set; }

        /// <summary>
        /// Null until a commute sync has happened.
        /// </summary>
        DateTime? LastCommuteSync { get; set; }

        bool IsAutoSyncEnabled { get; set; }
    }
}
