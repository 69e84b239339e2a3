#define ENABLE_NAC_LOGGING

namespace Nokia.NoA.ContactStore
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Windows.Navigation;
    using System.Windows.Threading;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Info;
    using Microsoft.Phone.Shell;
    using Nokia.NoA.ContactStore.NAC;

    /// <summary>
    /// Provides application specific behavior in the NCIT Application
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Instance of the NoA enabler utility.
        /// </summary>
        private static NoaEnablerUtility _noaUtility;

        /// <summary>
        /// To check if the application is initialized or not.
        /// </summary>
        private bool phoneApplicationInitialized = false;

        /// <summary>
        /// Gets the Noa utility instance .
        /// </summary>
        /// <value>Instance of NOA SDK Utility.</value>
        internal static NoaEnablerUtility NoaUtility
        {
            // Lazily creates the shared utility on first access, so every caller gets the same
            // instance and its events; the check is not locked, so first use is expected on the UI
            // thread.
            get { return _noaUtility = _noaUtility != null ? _noaUtility : new NoaEnablerUtility(); }
        }

        /// <summary>
        /// Gets the root frame of hte page.
        /// </summary>
        /// <value>Instance of Phone Screen Page Frame.</value>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Initializes the singleton application object.  This is the first line of authored code
        /// executed, and as such is the logical equivalent of main() or WinMain().
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Must run after InitializeComponent so the frame exists before any navigation; the
            // frame is only made the root visual later, on its first Navigated event.
            this.InitializePhoneApplication();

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

        /// <summary>
        /// Event handler to launch the application.
        /// </summary>
        /// <param name="sender">Object who raised the event.</param>
        /// <param name="e">Instance of LaunchingEventArgs.</param>
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // The start time is recorded before analytics and sign-in setup so the launch duration
            // logged by the main page covers that setup too.
            TimeDifferenceCalculator.SetStartTime(TimeDifferenceCalculator.ApiType.LaunchApp);
            // Analytics set-up is asynchronous; events logged before the handle arrives are
            // dropped, not queued.
            NacEnablerUtility.InitializeNokiaAnalytics();
            NoaUtility.InitializeNoA();
        }

        /// <summary>
        /// Event handler to activate the application.
        /// </summary>
        /// <param name="sender">Object who raised the event.</param>
        /// <param name="e">Instance of LaunchingEventArgs.</param>
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // Re-initializes the account interface on every activation, because after tombstoning
            // the process may have been recreated and its earlier state lost.
            NoaUtility.InitializeNoA();
            // Has no effect when analytics never finished initializing.
            NacEnablerUtility.Activate();
        }

        /// <summary>
        /// Event handler to deactivate the application.
        /// </summary>
        /// <param name="sender">Object who raised the event.</param>
        /// <param name="e">Instance of LaunchingEventArgs.</param>
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Pauses the analytics session only; the account interface stays open in case the app
            // is resumed.
            NacEnablerUtility.Deactivate();
        }

        /// <summary>
        /// Event handler to close the application.
        /// </summary>
        /// <param name="sender">Object who raised the event.</param>
        /// <param name="e">Instance of LaunchingEventArgs.</param>
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            // The account interface is closed before the analytics session stops; both calls
            // swallow or skip failures so closing never throws from here.
            NoaUtility.CloseNoAInterface();
            NacEnablerUtility.StopSession();
        }

        // Code to execute if a navigation fails
        /// <summary>
        /// If the navigation to the RootFrame failed, 
        /// pause execution and inspect the application in the debugger.
        /// </summary>
        /// <param name="sender">Object who raised the event.</param>
        /// <param name="e">Instance of NavigationFailedEventArgs.</param>
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Outside a debugger a failed navigation is silently ignored.
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        /// <summary>
        /// Code to execute on Unhandled Exceptions
        /// </summary>
        /// <param name="sender">Object who raised the event.</param>
        /// <param name="e">Instance of ApplicationUnhandledExceptionEventArgs.</param>
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Reports only the exception type name to analytics; the exception is still left
            // unhandled, so the app terminates as usual.
            NacEnablerUtility.SendSystemErrorNacEvent(e.ExceptionObject);
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occured; break into the debugger
                Debugger.Break();
            }
        }

        /// <summary>
        /// To initialize the application.
        /// </summary>
        private void InitializePhoneApplication()
        {
            // Guards against building a second frame and attaching the handlers twice.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // Detached again after the first navigation, so the root visual is set exactly once.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        /// <summary>
        /// To initialize the application.
        /// </summary>
        /// <param name="sender">Object who raised the event.</param>
        /// <param name="e">Instance of NavigationEventArgs.</param>
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
    }
}
