using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using DisplaySettingsLibrary;
using System.IO.IsolatedStorage;
using Windows.Phone;
using TouchDisplaySettings.RESX;

using Nokia.Analytics;

namespace TouchDisplaySettings
{
    public partial class App : Application
    {
        internal static Boolean ShowDebugUI = false;
        /// <summary>
        /// Screen name passed to the analytics session calls. Application_Closing switches it to
        /// "appCloseScreen" before stopping the session.
        /// </summary>
        public static string currentScreen = "appStartScreen";  // Name of the current screen.

        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }
        /// <summary>
        /// Null until Application_Launching or Application_Activated assigns it.
        /// </summary>
        public static AnalyticsHandle Analytics { get; set; }
        public static DisplaySettingsClient DisplaySettingsClient { get; private set; }
        /// <summary>
        /// The version stored by the previous run, captured at launch before SetAppOnRegValues
        /// overwrites the stored value.
        /// </summary>
        public static Version LastLaunchAppVersion { get; set; }

        // Analytics variables
        private string appKey = "YOUR_ANALYTICS_APP_KEY";
        private string appName = "Display Settings";
        private string appVersion = "3.2";
        Dictionary<string, string> appParams = new Dictionary<string, string>();
        Dictionary<string, string> sessionParams = new Dictionary<string, string>();

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions.
            UnhandledException += Application_UnhandledException;

            // Initialize InitializeComponent.
            InitializeComponent();

            // Phone-specific initialization.
            InitializePhoneApplication();

            // Runtime language specific initialization (see MultiLanguage.docx).
            InitializeLanguage();

            // Create library singleton.
            DisplaySettingsClient = new DisplaySettingsClient();

            if (Debugger.IsAttached)
            {
                // Disable application idle detection while debugging.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }

            // True only when the feature value is exactly 1. DisplaySettingsClient must already be
            // created above.
            App.ShowDebugUI = (DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.ShowDebugInformation) == 1);
        }

        /// <summary>
        /// Only raises stored limits to their floors and never lowers them. On newer OS builds, the
        /// dark minimum is raised to the low end of the aurora dark range and the dark maximum to
        /// at least 15. On older builds, the minimum is raised to at least 60 and the maximum to
        /// the stored default.
        /// </summary>
        private void UpdateBrightnessValues()
        {
            int auroraAotoBrightnessDarkRangeLowLimit;
            int auroraAotoBrightnessDarkRangeHighLimit;
            int IsolatedStorageDefaultBrightnessValue;

            // Set values to the new lower default settings based on the OS.
            if (Utils.IsOSBlueGdr1OrNewer)
            {
                Utils.GetAuroraAutoBrightnessDarkRange(out auroraAotoBrightnessDarkRangeLowLimit, out auroraAotoBrightnessDarkRangeHighLimit);
                if (DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessPowerSavingAutoBrightnessDarkMin) < auroraAotoBrightnessDarkRangeLowLimit)
                {
                    DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessPowerSavingAutoBrightnessDarkMin, auroraAotoBrightnessDarkRangeLowLimit);
                }
                if (DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessPowerSavingAutoBrightnessDarkMax) < 15)
                {
                    // OS default value.
                    DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessPowerSavingAutoBrightnessDarkMax, 15);
                }
            }
            else // 3.1 or earlier.
            {
                IsolatedStorageDefaultBrightnessValue = IsolatedStorage.GetDefaultBrightnessValue(DisplaySettingsFeature.BrightnessPowerSavingAutoBrightnessDarkMax);

                if (DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessPowerSavingAutoBrightnessDarkMin) < 60)
                {
                    // The lowest fixed value available in 3.1 for the light sensor range start.
                    DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessPowerSavingAutoBrightnessDarkMin, 60);
                }
                if (DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessPowerSavingAutoBrightnessDarkMax) < IsolatedStorageDefaultBrightnessValue)
                {
                    // The OS default value for 3.1 or earlier.
                    DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessPowerSavingAutoBrightnessDarkMax, IsolatedStorageDefaultBrightnessValue);
                }
            }

            // Keep the sunlight dark minimum at or above the normal dark minimum.
            int normalDarkMin = DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessNormalAutoBrightnessDarkMin);
            // Runs after either OS branch. For example, a normal dark minimum of 60 and a sunlight
            // dark minimum of 40 set the sunlight one to 60.
            if (DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.BrightnessSunlightAutoBrightnessDarkMin) < normalDarkMin)
            {
                DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.BrightnessSunlightAutoBrightnessDarkMin, normalDarkMin);
            }
        }
        
        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            Logging.LogInfo("App.Application_Launching()");

            Version lastLaunchAppVersion;
            // The stored string is normalised before parsing, so "3, 1" becomes "3.1". Anything
            // that still fails to parse counts as 0.0, which is below 3.1, so the brightness
            // update runs.
            if (!Version.TryParse(DisplaySettingsClient.GetFeatureStringValue(DisplaySettingsFeature.AppVersion).Replace(',', '.').Replace(" ", ""), out lastLaunchAppVersion))
            {
                lastLaunchAppVersion = new Version(0, 0);
            }
            LastLaunchAppVersion = lastLaunchAppVersion;

            // Update some purple tint enabled system values to the new set.
            if (lastLaunchAppVersion.CompareTo(new Version(3, 1)) <= 0 && Utils.HasPurpleTint)
            {
                // Runs for stored versions up to 3.1 inclusive. Version(3,1,0) compares greater
                // than Version(3,1), so a stored "3.1.0" skips this, as does "3.2".
                UpdateBrightnessValues();
            }

            // Must follow the read above, because it overwrites the stored AppVersion that the
            // read depends on.
            SetAppOnRegValues();

            // Analytics
            appParams.Add(appName, "Application_Launching");
            // Dictionary.Add throws on a repeated key. Launching runs once per process, so each
            // key is added once.
            sessionParams.Add(sender.ToString(), e.ToString());

            // Start application.
            Analytics = AnalyticsHandle.Instance(appKey, appName, appVersion);
            // Consent is set before the session is started below.
            Analytics.PrivacyInfo.ApplicationSpecificConsent = AnalyticsConsentStatus.AllowExtended;

            // Marks the application start
            Analytics.Session.Start(currentScreen);
            Analytics.Configuration.MinimumBundleSize = 5;

            //Marks the locale of the device
            if (string.IsNullOrEmpty(Analytics.Configuration.ApplicationLanguage))
            {
                // Fallback only when no language is configured; a value that is already set is
                // kept.
                Analytics.Configuration.ApplicationLanguage = "en";
            }

        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            Logging.LogInfo("App.Application_Activated()");
            SetAppOnRegValues();

            // Analytics
            AnalyticsHandle.Activate(currentScreen);
            // Static fields do not survive tombstoning and Launching does not run on reactivation,
            // so the handle is fetched again here.
            Analytics = AnalyticsHandle.Instance(appKey, appName, appVersion);
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            Logging.LogInfo("App.Application_Deactivated()");
            // Clears the on flag and resets the button LED colour control whenever the app leaves
            // the foreground, mirroring SetAppOnRegValues in Activated.
            SetAppOffRegValues();

            // Analytics
            AnalyticsHandle.Deactivate(currentScreen);
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            Logging.LogInfo("App.Application_Closing()");
            // Closing and Deactivated never both run for the same exit, so each needs this reset.
            SetAppOffRegValues();

            // Analytics
            currentScreen = "appCloseScreen";

            // Marks the application stop.
            Analytics.Session.Stop(currentScreen);
        }
        
        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (e!= null && e.Exception != null)
            {
                Logging.LogError("App.RootFrame_NavigationFailed().", e.Exception);
            }
            else
            {
                Logging.LogError("App.RootFrame_NavigationFailed(): no exception info available.");
            }

            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Done first, so the on flag is cleared even if the logging below throws.
            SetAppOffRegValues();

            if (e!= null && e.ExceptionObject != null)
            {
                Logging.LogError("App.Application_UnhandledException().", e.ExceptionObject);
            }
            else
            {
                Logging.LogError("App.Application_UnhandledException(): no exception info available.");
            }

            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        private void SetAppOnRegValues()
        {
            // From API 1.5 on, appVersion ("3.2") is stored. Older APIs get "2.2", which is at or
            // below 3.1 at the next launch, so on those devices the brightness update runs on
            // every launch when purple tint is present.
            if (Utils.ApiVersion >= new Version(1, 5))
            {
                // set app version to registry
                DisplaySettingsClient.SetFeatureStringValue(DisplaySettingsFeature.AppVersion, appVersion);
            }
            else
            {
                // legacy: set app version to registry, needed for WP8 (2401)
                DisplaySettingsClient.SetFeatureStringValue(DisplaySettingsFeature.AppVersion, "2.2");
            }

            // set app on variable to enabled
            DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.AppOn, (int)DisplaySettingsOnValue.AppOn);

        }

        private void SetAppOffRegValues()
        {
            // support for lowering touch led settings after app close
            DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.ButtonsLEDsColorControl, (int)DisplaySettingsFeatureOnValue.DisabledDefault);

            // set app on variable to disabled
            DisplaySettingsClient.SetFeatureValue(DisplaySettingsFeature.AppOn, (int)DisplaySettingsOnValue.AppOff);
        }

        #region Phone application initialization

        // Avoid double-initialization

        private bool phoneApplicationInitialized;
        
        // Do not add any additional code to this method

        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
            {
                return;
            }

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            
            RootFrame = new TransitionFrame();
            // Self-removing handler. RootVisual is set on the first navigation only, keeping the
            // splash screen up until then.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
            {
                RootVisual = RootFrame;
            }

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion

        // Initialize the app's font and flow direction as defined in its localized resource strings.
        //
        // To ensure that the font of your application is aligned with its supported languages and that the
        // FlowDirection for each of those languages follows its traditional direction, ResourceLanguage
        // and ResourceFlowDirection should be initialized in each resx file to match these values with that
        // file's culture. For example:
        //
        // AppResources.es-ES.resx
        //    ResourceLanguage's value should be "es-ES"
        //    ResourceFlowDirection's value should be "LeftToRight"
        //
        // AppResources.ar-SA.resx
        //     ResourceLanguage's value should be "ar-SA"
        //     ResourceFlowDirection's value should be "RightToLeft"
        //
        // For more info on localizing Windows Phone apps see http://go.microsoft.com/fwlink/?LinkId=262072.
        //
        private void InitializeLanguage()
        {
            // RootFrame must already exist, so the constructor calls InitializePhoneApplication
            // before this method.
            try
            {
                // Set the font to match the display language defined by the
                // ResourceLanguage resource string for each supported language.
                //
                // Fall back to the font of the neutral language if the Display
                // language of the phone is not supported.
                //
                // If a compiler error is hit then ResourceLanguage is missing from
                // the resource file.
                RootFrame.Language = XmlLanguage.GetLanguage(AppResources.ResourceLanguage);

                // Set the FlowDirection of all elements under the root frame based
                // on the ResourceFlowDirection resource string for each
                // supported language.
                //
                // If a compiler error is hit then ResourceFlowDirection is missing from
                // the resource file.
                FlowDirection flow = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);
                RootFrame.FlowDirection = flow;
            }
            catch
            {
                // If an exception is caught here it is most likely due to either
                // ResourceLangauge not being correctly set to a supported language
                // code or ResourceFlowDirection is set to a value other than LeftToRight
                // or RightToLeft.

                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }

                // Rethrown so bad resource values stop startup instead of leaving the frame half
                // configured.
                throw;
            }
        }
    }
}
