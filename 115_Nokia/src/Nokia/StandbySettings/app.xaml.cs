using System;
using System.Diagnostics;
using System.Resources;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Markup;
using LumiaStandbyScreen;
using Nokia.StandbySettings.Model;

namespace Nokia.StandbySettings
{
    public partial class App : Application
    {
        // Avoid double-initialization
        private bool _phoneApplicationInitialized;

        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public static PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Standby Screen API instance
        /// </summary>
        public static StandbyScreen StandbyScreenApi { get; set; }

        /// <summary>
        /// Get a draw pattern for background image
        /// </summary>
        public static ScaledImageDrawPattern GetBackgroundDrawPattern()
        {
            // Callers must set StandbyScreenApi first. Without it this throws rather than assuming
            // a panel type.
            if (StandbyScreenApi == null)
            {
                throw new Exception("Standby Screen API not instantiated");
            }

            // This default also covers any panel value not listed below, so the result is
            // PanelDependant for every panel except LCD.
            ScaledImageDrawPattern drawPattern = ScaledImageDrawPattern.PanelDependant;

            switch (StandbyScreenApi.GetPanelType())
            {
                case PanelType.LCD:
                    Logging.LogInfo("App.GetBackgroundDrawPattern(): Panel type LCD.");
                    // Pattern and scale are chosen as a pair, and GetBackgroundDrawScale must make
                    // the same choice. With LCDScalingFix the pair is Original at Full scale.
                    // Without it the pair is Dull at Oled scale. Change both switches together.
                    if (StandbyScreenApi.IsFeatureSupported(APIFeature.LCDScalingFix))
                    {
                        drawPattern = ScaledImageDrawPattern.Original;
                    }
                    else
                    {
                        drawPattern = ScaledImageDrawPattern.Dull;
                    }
                    break;

                case PanelType.OLED:
                    Logging.LogInfo("App.GetBackgroundDrawPattern(): Panel type OLED.");
                    drawPattern = ScaledImageDrawPattern.PanelDependant;
                    break;

                // An unknown panel is treated like OLED, but it is logged as a warning.
                case PanelType.Unknown:
                    Logging.LogWarning("App.GetBackgroundDrawPattern(): Panel type unknown.");
                    drawPattern = ScaledImageDrawPattern.PanelDependant;
                    break;
            }
            Logging.LogInfo("App.GetBackgroundDrawPattern(): Scaled image draw pattern:" + drawPattern.ToString());
            return drawPattern;
        }

        /// <summary>
        /// Get DrawScale for background image
        /// </summary>
        public static DrawScale GetBackgroundDrawScale()
        {
            // Same precondition as GetBackgroundDrawPattern: StandbyScreenApi must be set first.
            if (StandbyScreenApi == null)
            {
                throw new Exception("Standby Screen API not instantiated");
            }

            // This default also covers any panel value not listed below, so every panel except LCD
            // without the scaling fix gets Full.
            DrawScale drawScale = DrawScale.Full;

            switch (StandbyScreenApi.GetPanelType())
            {
                case PanelType.LCD:
                    Logging.LogInfo("App.GetBackgroundDrawScale(): Panel type LCD.");
                    // Must match the LCD branch in GetBackgroundDrawPattern, where Full goes with
                    // Original and Oled goes with Dull.
                    if (StandbyScreenApi.IsFeatureSupported(APIFeature.LCDScalingFix))
                    {
                        drawScale = DrawScale.Full;
                    }
                    else
                    {
                        drawScale = DrawScale.Oled;
                    }
                    break;

                case PanelType.OLED:
                    Logging.LogInfo("App.GetBackgroundDrawScale(): Panel type OLED.");
                    drawScale = DrawScale.Full;
                    break;

                case PanelType.Unknown:
                    Logging.LogWarning("App.GetBackgroundDrawScale(): Panel type unknown.");
                    drawScale = DrawScale.Full;
                    break;
            }
            Logging.LogInfo("App.GetBackgroundDrawScale(): Draw scale:" + drawScale.ToString());
            return drawScale;
        }

        /// <summary>
        /// Sets the start tile title from settings.Mode, so settings must not be null. A mode not
        /// listed below leaves Title unset, and the tile is still written.
        /// </summary>
        public static void UpdateAppTileText(StandbyScreenSettings settings)
        {
            StandardTileData standardTileData = new StandardTileData();
            switch (settings.Mode)
            {
                case StandbyScreenMode.Always:
                    standardTileData.Title = global::StandbySettings.L10n.Resx.AppResources.NLGlance30SettingsAlwaysonTXT;
                    break;

                case StandbyScreenMode.AlwaysWhenCharging:
                    standardTileData.Title = global::StandbySettings.L10n.Resx.AppResources.NwwpDisplaytouchsettingsStandbyScreenQuickText;
                    break;

                case StandbyScreenMode.Off:
                    standardTileData.Title = global::StandbySettings.L10n.Resx.AppResources.NwwpDisplaytouchsettingsStandbyScreenOffText;
                    break;

                case StandbyScreenMode.AlwaysForXSec:
                    // The resource text is a format string and receives SwitchOffTimeout as
                    // argument {0}. For example, a timeout of 30 puts 30 into the text. Any
                    // placeholder above {0} would throw FormatException.
                    standardTileData.Title = string.Format(global::StandbySettings.L10n.Resx.AppResources.NwwpDisplaytouchsettingsStandbyScreenOnText, settings.SwitchOffTimeout);
                    break;
            }

            // Update only first tile, there should be only one tile.
            ShellTile shellTile = ShellTile.ActiveTiles.FirstOrDefault();
            // When an active tile exists, only its text is replaced. Otherwise a new tile is
            // created that opens MainPage.
            if (shellTile != null)
            {
                Logging.LogInfo("App.UpdateAppTileText(): Existing tile data found, updating text.");
                shellTile.Update(standardTileData);
            }
            else
            {
                Logging.LogInfo("App.UpdateAppTileText(): Existing tile data not found, creating new tile.");
                ShellTile.Create(new Uri("/Pages/MainPage.xaml", UriKind.Relative), standardTileData);
            }

            return;
        }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Standard Silverlight initialization
            UnhandledException += Application_UnhandledException;

            // UnhandledException is subscribed before this call, so errors raised while loading
            // the application markup are still logged.
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // This sets properties on RootFrame, so RootFrame must already be assigned. Any
            // failure inside is logged and rethrown, which aborts the constructor.
            InitializeLanguage();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            Logging.LogInfo("App.Application_Launching.");
            // Start and Stop pair with Launching and Closing. Activate and Deactivate cover
            // returns from and moves to the background.
            AppAnalytics.Instance.Start();
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            Logging.LogInfo("App.Application_Activated.");
            AppAnalytics.Instance.Activate();
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            Logging.LogInfo("App.Application_Deactivated.");
            AppAnalytics.Instance.Deactivate();
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            Logging.LogInfo("App.Application_Closing.");
            AppAnalytics.Instance.Stop();
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // The event args or their exception may be null. In that case only a message is
            // logged.
            if (e != null && e.Exception != null)
            {
                Logging.LogError("App.RootFrame_NavigationFailed().", e.Exception);
            }
            else
            {
                Logging.LogError("App.RootFrame_NavigationFailed(): Exception information not available.");
            }
            // Breaks only under a debugger. Otherwise the failure is just logged.
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // The event args or their ExceptionObject may be null. In that case only a message is
            // logged.
            if (e != null && e.ExceptionObject != null)
            {
                Logging.LogError("App.Application_UnhandledException().", e.ExceptionObject);
            }
            else
            {
                Logging.LogError("App.Application_UnhandledException(): Exception information not available.");
            }
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (_phoneApplicationInitialized)
            {
                return;
            }

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Handle reset requests for clearing the backstack
            RootFrame.Navigated += CheckForResetNavigation;

            // Ensure we don't initialize again
            _phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
            {
                // RootVisual is assigned on the first completed navigation, and only when it
                // differs from RootFrame.
                RootVisual = RootFrame;
            }

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        private void CheckForResetNavigation(object sender, NavigationEventArgs e)
        {
            // If the app has received a 'reset' navigation, then we need to check
            // on the next navigation to see if the page stack should be reset
            if (e.NavigationMode == NavigationMode.Reset)
            {
                // Adds a handler that runs once, on the navigation that follows the Reset. Only
                // that navigation decides whether the back stack is cleared.
                RootFrame.Navigated += ClearNavigationBackStack;
            }
        }

        // We want to remove all entries from the NavigationService back stack 
        // when we are starting on our main page.
        private void ClearNavigationBackStack(object sender, NavigationEventArgs e)
        {
            // Unregister the event so it doesn't get called again
            RootFrame.Navigated -= ClearNavigationBackStack;

            // Only a New or Refresh navigation after a Reset drops history. Other modes keep the
            // back stack as it is.
            if (e.NavigationMode == NavigationMode.New ||
                e.NavigationMode == NavigationMode.Refresh)
            {
                // RemoveBackEntry returns null once the back stack is empty, so this loop drains
                // every entry.
                while (RootFrame.RemoveBackEntry() != null)
                {
                }
            }
        }

        // Initialize the app's font and flow direction as defined in its localized resource strings.
        //
        // To ensure that the font of your application is aligned with its supported languages and that the
        // FlowDirection for each of those languages follows its traditional direction, ResourceLanguage
        // and ResourceFlowDirection should be initialized in each resx file to match these values with that
        // file's culture. For example:
        //
        // AppResources.es-ES.resx
        //    ResourceLanguage's value would be "es-ES"
        //    ResourceFlowDirection's value would be "LeftToRight"
        //
        // AppResources.ar-SA.resx
        //     ResourceLanguage's value would be "ar-SA"
        //     ResourceFlowDirection's value would be "RightToLeft"
        //
        // For more info on localizing Windows Phone apps see http://go.microsoft.com/fwlink/?LinkId=262072.
        //
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Application has to be started no matter what")]
        private void InitializeLanguage()
        {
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
                RootFrame.Language = XmlLanguage.GetLanguage(global::StandbySettings.L10n.Resx.AppResources.ResourceLanguage);

                // Set the FlowDirection of all elements under the root frame based
                // on the ResourceFlowDirection resource string for each
                // supported language.
                //
                // If a compiler error is hit then ResourceFlowDirection is missing from
                // the resource file.
                FlowDirection flow = (FlowDirection)Enum.Parse(typeof(FlowDirection), global::StandbySettings.L10n.Resx.AppResources.ResourceFlowDirection);
                // Enum.Parse above needs ResourceFlowDirection to be an exact FlowDirection name
                // such as LeftToRight. Any other value throws ArgumentException into the catch
                // below.
                RootFrame.FlowDirection = flow;
            }
            catch (Exception err)
            {
                Logging.LogError("App.InitializeLanguage(): failed.", err);
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                // A bare throw keeps the original stack trace while letting the failure escape
                // after logging.
                throw;
            }
        }
    }
}
