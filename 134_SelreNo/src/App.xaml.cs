using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using SelreNo.Utils;
using System.IO.IsolatedStorage;
using System.Collections;
using System.Collections.Generic;
using SelreNo.ViewModelNamespace;

namespace SelreNo
{
    public partial class App : Application
    {
        // Used to store the user's response to allow GPS versus manual address entry.
        public const string m_strKeyUserAllowGPS = "UserAllowGPS";
        /// <summary>
        /// Checked on navigation failure so a failed return to the main page while exiting is not
        /// treated as an error.
        /// </summary>
        public static bool m_bUserExit = false;

        public static BusinessPromoList m_businessPromoList = new BusinessPromoList();

        // True if user clicked the Call from the promotional banner
        public static bool m_bPromoClick = false;

        public static CCurrentLocation m_currentLocation = new CCurrentLocation();
        public static CLocationBase m_location = null;
        /// <summary>
        /// Every read or write of the isolated storage settings in this app takes this lock,
        /// because the location worker touches them off the UI thread.
        /// </summary>
        public static object m_appSettingsLock = new object();

        public static ViewModelInputs vmInputs = null;
        public static ViewModelHistories vmHistories = null;

        public static BrowseList m_browseList = new BrowseList();
        public static string m_strBrowseCategory = "";
        
        public static HotDealsList m_hotDealsList = new HotDealsList();
        public static DealCategoryList m_dealCategoryList = new DealCategoryList();
        public static string m_strHotDealCategory = "";
        
        public static CSyndication m_syndication = new CSyndication();
        public static CBusinessSERPs m_businessSerp = null;
        /// <summary>
        /// Null means the user has not been asked this session; true is also restored from storage
        /// on activation.
        /// </summary>
        public static Nullable<bool> m_bUserAllowGPS;

        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }

            InitializeComponent();
            InitializePhoneApplication();
        }

        // Code to execute when the application is launching (eg, from Start)
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // Only records the state; the first page's layout pass acts on it and resets it.
            ApplicationState.ApplicationStartup = AppOpenState.Launching;
        }

        // Code to execute when the application is activating (brought to front)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            ApplicationState.ApplicationStartup = AppOpenState.Activated;
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            ApplicationState.ApplicationStartup = AppOpenState.Deactivated;

            // Send accumulated logs when we are deactivated.
            m_syndication.sendAllLogs();

            // Save the current location if it needs to be saved.
            if (m_location != null)
            {
                // The transient state dictionary keeps a location only if saveLocation accepts it;
                // otherwise any stale copy is removed so activation does not restore it.
                if (!m_location.saveLocation(PhoneApplicationService.Current.State))
                {
                    m_location.removeLocation(PhoneApplicationService.Current.State);
                }
            }

            // Save request result id.
            m_syndication.saveRequestId(PhoneApplicationService.Current.State);
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            ApplicationState.ApplicationStartup = AppOpenState.Closing;

            // Send accumulated logs when we are closing.
            m_syndication.sendAllLogs();

            // Save the current location if it needs to be saved.
            if (m_location != null)
            {
                IsolatedStorageSettings settings;
                lock (m_appSettingsLock)
                {
                    settings = IsolatedStorageSettings.ApplicationSettings;
                    // On close only a current location is persisted; a manual one, or one that
                    // fails to save, is removed from settings so the next launch does not see it.
                    if ((m_location is CCurrentLocation) && m_location.saveLocation(settings))
                    { }
                    else
                    {
                        m_location.removeLocation(settings);
                    }
                }
            }
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // A failed navigation to the main page while the user is exiting is expected and
            // ignored.
            if (m_bUserExit && (sender is NavigationService) && ((sender as NavigationService).CurrentSource.Equals("/MainPage.xaml")))
            {
                return;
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
            // This exception is the app's way of exiting, so it is swallowed rather than breaking
            // into the debugger.
            if (e.ExceptionObject is ApplicationNeedsToExitException)
            {
                // We just need to exit...
                return;
            }

            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion

        public static bool userAllowCurrentLocation()
        {
            // Once allowed in this session the prompt is skipped; a refusal is not remembered, so
            // the user is asked again next time.
            if (m_bUserAllowGPS != null && m_bUserAllowGPS == true)
            {
                return (true);
            }

            MessageBoxResult result =
                MessageBox.Show("SelreNo would like to use your current location.",
                                "SelreNo", MessageBoxButton.OKCancel);

            if (result == MessageBoxResult.OK)
            {
                IsolatedStorageSettings settings;

                lock (m_appSettingsLock)
                {
                    settings = IsolatedStorageSettings.ApplicationSettings;
                    // Only the presence of the key matters; the stored value is never read.
                    if (!settings.Contains(m_strKeyUserAllowGPS))
                    {
                        // The settings are not saved explicitly here; the value is written out
                        // when the app closes or is deactivated.
                        settings.Add(m_strKeyUserAllowGPS, "1");
                    }
                }

                m_bUserAllowGPS = true;
            }
            else
                m_bUserAllowGPS = false;

            return (m_bUserAllowGPS.Value);
        }

        public static void OnGeoLocationOff()
        {
            MessageBox.Show("Location services are turned off for the device. Please enter a location manually.\r\n\r\nTo turn on Location Services for the device go to Settings, tap on ‘location’.",
                             "SelreNo", MessageBoxButton.OK);
        }

        public static bool DisplayEULA
        {
            get { return !isEULAViewed(); }
        }

        /// <summary>
        /// Viewed means the key exists, whatever its value.
        /// </summary>
        public static bool isEULAViewed()
        {
            bool bViewed = false;
            IsolatedStorageSettings settings;
            lock (m_appSettingsLock)
            {
                settings = IsolatedStorageSettings.ApplicationSettings;
                if (settings.Contains("EULA_Viewed"))
                {
                    bViewed = true;
                }
            }

            return (bViewed);
        }

        /// <summary>
        /// Creates the listing holder on first use and otherwise adds to the existing one via
        /// SetData.
        /// </summary>
        public static void AppendBusinessSERP(IEnumerable<CSERPListing> businessSERP)
        {
            if (m_businessSerp == null)
            {
                m_businessSerp = new CBusinessSERPs();
            }

            m_businessSerp.SetData(businessSERP);
        }

        /// <summary>
        /// Always starts a fresh holder so earlier results are discarded.
        /// </summary>
        public static void ReplaceBusinessSERP(IEnumerable<CSERPListing> businessSERP)
        {
            m_businessSerp = new CBusinessSERPs();

            m_businessSerp.SetData(businessSERP);
        }

    }
}
