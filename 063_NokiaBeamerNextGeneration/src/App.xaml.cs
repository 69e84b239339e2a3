//C# Standard
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Navigation;

//Third party
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

//Project
using Nokia.Beamer.NextGeneration.L10n;

namespace Nokia.Beamer.NextGeneration
{
    #region App

    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application
    {
           /// <summary>
           /// Backing fields for the cached properties below. The constructor fills them, and
           /// Application_Launching overwrites m_ServiceVersion with the value that
           /// ServiceCommunication reports.
           /// </summary>
           private static Version m_ServiceVersion;
        private static Version m_AppVersion;
        private static string m_ProductID;

        public static PhoneApplicationFrame RootFrame { get; private set; }

        /* APP */
        public static Version AppVersion
        {
            // The version is parsed on first read only. ParseAppVersion never returns null, so
            // every later read reuses the cached value.
            get
            {
                if (m_AppVersion == null)
                {
                    m_AppVersion = ParseAppVersion();
                }
                return m_AppVersion;
            }
        }

        /* SERVICE */
        public static Version ServiceVersion
        {
            // Reads before launch return the value set in the constructor. Reads after launch
            // return the version taken from ServiceCommunication. If that value was null, the next
            // read falls back to ParseServiceVersion.
            get
            {
                if (m_ServiceVersion == null)
                {
                    m_ServiceVersion = ParseServiceVersion();
                }
                return m_ServiceVersion;
            }
        }

        public static string ProductID
        {
            get
            {
                // The parser falls back to "0" when the manifest can't be read, so ProductID is
                // never null after the first read.
                if (m_ProductID == null)
                {
                    m_ProductID = ParseProductID();
                }
                return m_ProductID;
            }
        }

        /// <summary>
        /// Both stay null until Application_Launching creates them, so nothing that runs earlier
        /// may dereference them.
        /// </summary>
        public static ServerCommunication ServerCommunication { get; private set; }
        public static ServiceCommunication ServiceCommunication { get; private set; }
        

        public static bool IsNetworkAvailable
        {
          // Queried on every read rather than cached, so it reflects the current connectivity.
          get { return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable(); }
        }

        /// <summary>
        /// Starts true so that the launch path calls InitializeService. A general service exception
        /// sets it to false, and the queued Navigating check then shows the failure box and
        /// terminates.
        /// </summary>
        private bool m_IsServiceRunning = true;

        /// <summary>
        /// Order matters here. InitializePhoneApplication creates RootFrame, and both
        /// InitializeLanguage and the handler hookups below dereference it.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions.
            UnhandledException += this.Application_UnhandledException;

            // Standard Silverlight initialization
            this.InitializeComponent();

            // Phone-specific initialization
            this.InitializePhoneApplication();

            // Language display initialization
            this.InitializeLanguage();

            //Setting navigating and navigated events
            RootFrame.Navigating += RootFrame_Navigating;
            RootFrame.Navigated += this.RootFrame_Navigated;

            //Initialize app settings
            AppSettings.Initialize();

            // Parsed eagerly so the cached properties hold values before any page loads.
            // Application_Launching replaces the service version afterwards.
            m_ServiceVersion = ParseServiceVersion();
            m_AppVersion = ParseAppVersion();
            m_ProductID = ParseProductID();

            // Show graphics profiling information while debugging.
            if (System.Diagnostics.Debugger.IsAttached)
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
        /// *** Special treatment for Right-to-Left languages ***
        /// 
        /// This is to set right alignment and page flow direction for:
        /// 1. (mono-directional) List views
        /// 2. Two-state toggle buttons
        /// 
        /// Known to be required by Arabic culture. To be explored if applicable for Hebrew and other RTL languages.
        /// Be sure to test that the UI looks right for ALL languages.
        /// </summary>
        public static void SetFlowDirection(FrameworkElement element)
        {
            // Only a resource value of exactly "RightToLeft" flips the element. Any other value
            // leaves its current direction unchanged.
            if (AppResources.ResourceFlowDirection.Equals("RightToLeft"))
            {
                element.FlowDirection = FlowDirection.RightToLeft;
            }
        }

        /* PARSE VERSION INFORMATION*/
        private static Version ParseAppVersion()
        {
            try
            {
                // Reads the App element of the packaged manifest. A missing file, element or
                // attribute, or an unparsable version, all land in the catch.
                var root = System.Xml.Linq.XDocument.Load("WMAppManifest.xml").Root;
                return Version.Parse(root.Element("App").Attribute("Version").Value);          
            }
            catch (Exception)
            {
                return new Version("0.0.0.0");
            }
        }

        private static string ParseProductID()
        {
            try
            {
                var root = System.Xml.Linq.XDocument.Load("WMAppManifest.xml").Root;
                // Returns the raw attribute text. InitializeService and the store page both use it
                // as the app identifier.
                return root.Element("App").Attribute("ProductID").Value.ToString();
            }
            catch (Exception)
            {
                return "0";
            }
        }

        private static Version ParseServiceVersion()
        {
            return new Version("1.0.0.0");
        }

        /* SERVER COMMUNICATION RESPONSE HANDLERS */
        private void HandleVersionInfo(Nokia.Beamer.Server.ApplicationVersionEventArgs e)
        {
            // Only the EXPIRED status acts. Settings are reset before the prompt so that the user
            // goes through welcome again.
            if (e.CurrentStatus == Nokia.Beamer.Server.Status.EXPIRED)
            {
                AppSettings.Reset();
                // Marshals to the UI thread, which MessageBox and navigation require.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    MessageBoxResult mbResult = MessageBox.Show(
                        AppResources.NLBeamerVersionExpiredText,
                        AppResources.NLBeamerUpdateBeamerText,
                        MessageBoxButton.OKCancel);

                    if (mbResult == MessageBoxResult.OK)
                    {
                        Microsoft.Phone.Tasks.MarketplaceDetailTask marketplaceDetailTask = new Microsoft.Phone.Tasks.MarketplaceDetailTask();
                        marketplaceDetailTask.ContentIdentifier = ProductID;
                        marketplaceDetailTask.ContentType = Microsoft.Phone.Tasks.MarketplaceContentType.Applications;
                        marketplaceDetailTask.Show();
                    }

                    // Runs whichever button was pressed, so the welcome page is requested even
                    // after the store task opens.
                    BeamerNavigator.NavigateToWelcome();
                });
            }
        }

        private void ServerCommunication_BeamerServerAppVersionInfo(object sender, Server.ApplicationVersionEventArgs e)
        {
            HandleVersionInfo(e);
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // Launching runs once per process and not on reactivation, so the handlers below are
            // attached only once.
            if(ServerCommunication == null)
            {
                ServerCommunication = new ServerCommunication();
            }

            ServerCommunication.BeamerServerConnectFailed += this.HandleConnectionFailed;
            ServerCommunication.ServerCommunicationWrongQRCode += ServerCommunication_WrongQRCode;
            ServerCommunication.BeamerServerAppVersionInfo += ServerCommunication_BeamerServerAppVersionInfo;

            if(ServiceCommunication == null)
            {
                ServiceCommunication = new ServiceCommunication();
            }

            ServiceCommunication.BeamerServiceAccessDenied += this.ServiceCommunication_AccessDenied;
            ServiceCommunication.BeamerServiceGeneralException += this.ServiceCommunication_GeneralException;

            // Replaces the version set in the constructor with the one the service reports.
            m_ServiceVersion = ServiceCommunication.ServiceVersion;

            // InitializeService is skipped if a general service exception has already cleared the
            // flag.
            if (m_IsServiceRunning)
            {
                InitializeService();
            }

        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {

            if (System.Diagnostics.Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                System.Diagnostics.Debugger.Break();
            }
        }

        private void RootFrame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // The checks and the self-unsubscribe are queued, so they run after this event
            // returns. Once they have run, this handler is detached, and the welcome redirection
            // below no longer applies to later navigations.
            RootFrame.Dispatcher.BeginInvoke(() =>
            {
                RootFrame.Navigating -= RootFrame_Navigating;

                // A failed firmware or service check ends in Terminate.
                if (!IsFirmwareSupported(AppSettings.SupportedFirmware))
                {
                    //display message and terminate
                    DisplayUpdateToBlackMessageBox();
                }

                if (m_IsServiceRunning)
                {
                    if (!(IsServiceSupported(ServiceVersion)))  //Service version not supported!
                    {
                        //display message and terminate
                        DisplayUpdateYourDeviceMessageBox();
                    }
                }
                else
                {
                    // Reached when a general service exception arrived before this callback ran.
                    DisplaySomethingWentWrongMessageBox();
                }
            });

            //If welcome is already completed, just display home
            if (BeamerNavigator.IsWelcome(e.Uri) && AppSettings.AcceptedWelcomeComplete)
            {
                // The welcome navigation is cancelled and a new one is queued, because the frame
                // is still mid-navigation and cannot start another one here.
                e.Cancel = true;

                if (AppSettings.HelpSequenceCompleted)
                {
                    // An idle service sends the user home after its parameters are reset. Any
                    // other mode goes straight to the connected page.
                    if (ServiceCommunication.CurrentServiceMode.Equals(Native.RT.BeamerServiceMode.Idle))
                    {
                        ServiceCommunication.ResetServiceParameters();
                        RootFrame.Dispatcher.BeginInvoke(() =>
                            BeamerNavigator.NavigateToHome()
                        );
                    }
                    else
                    {
                        RootFrame.Dispatcher.BeginInvoke(() =>
                            BeamerNavigator.NavigateToConnected()
                        );
                    }
                }
                else
                {
                    RootFrame.Dispatcher.BeginInvoke(() =>
                        BeamerNavigator.NavigateToHelp()
                    );
                }
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                System.Diagnostics.Debugger.Break();
            }

            // Every unhandled exception ends the app. Handled stops the runtime from tearing the
            // app down before the queued box appears, and the box then terminates the app.
            DisplaySomethingWentWrongMessageBox();
            
            e.Handled = true;
        }

        // Code to execute when the RootFrame finishes navigation
        void RootFrame_Navigated(object sender, NavigationEventArgs e)
        {
        }

        private void ServiceCommunication_AccessDenied(object sender, Nokia.Beamer.NextGeneration.BeamerErrorEventArgs e)
        {
            m_IsServiceRunning = true;
        }

        private void ServiceCommunication_GeneralException(object sender, Nokia.Beamer.NextGeneration.BeamerErrorEventArgs e)
        {
            // Cleared so the queued Navigating check shows the failure box instead of the version
            // check.
            m_IsServiceRunning = false;
        }

        /* Initializes connection to the Service */
        private void InitializeService()
        {
            // Runs once from Application_Launching and pushes the ProductID, the default toast
            // timeout and the default accelerometer settings to the service.
            ServiceCommunication.SetToastData(ProductID);
            ServiceCommunication.SetToastTimeOut(ServiceCommunication.DEFAULT_TOAST_TIMEOUT);
            ServiceCommunication.SetAccelerometerData(ServiceCommunication.DEFAULT_ACCELEROMETER_SAMPLE_INTERVAL, ServiceCommunication.DEFAULT_ACCELEROMETER_TRIGGER_THRESHOLD);
        }

        // Handle connection error to the Server!
        public void HandleConnectionFailed(object sender, Nokia.Beamer.Server.ErrorEventArgs e)
        {
            HandleConnectionError(e);
        }

        private void ServerCommunication_WrongQRCode(object sender, EventArgs e)
        {
            DisplayWrongQRCodeMessageBox();
        }

        private void HandleConnectionError(Nokia.Beamer.Server.ErrorEventArgs e)
        {
            // Server connection error
            ServiceCommunication.SetMode(Native.RT.BeamerServiceMode.Idle, false); // restore idle mode
            // The service is put back to idle before the user is told, since the server session
            // has ended.
            bool isSecurityProblem = false;
            // A certificate problem is recognised only from a plain Exception (not a subclass)
            // with exactly this message. Any other error, or a null Exception, shows the generic
            // connection message.
            if ((e.Exception != null) && e.Exception.GetType() == typeof(Exception))
            {
                if (e.Exception.Message == "OnlySupportsHTTP")
                {
                    isSecurityProblem = true;
                }
            }
            System.Net.HttpStatusCode returnStatusCode;
            string statusCodeDescription;
            Nokia.Beamer.Server.WebExceptionHelper.GetStatusAndCodeDescription(e.Exception, out returnStatusCode, out statusCodeDescription);
            // Marshals to the UI thread for the message box.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (isSecurityProblem)
                {
                    DisplayInvalidCertificateMessageBox();
                }
                else
                {
                    DisplayCannotConnectMessageBox();
                }
            });
        }

        // Inform user about invalid certficate
        private void DisplayInvalidCertificateMessageBox()
        {
            MessageBox.Show(
                    AppResources.NLBeamerSecurityProblemText,
                    AppResources.NLBeamerSomethingWrongText,
                    MessageBoxButton.OK);
        }

        // Inform user about connection failed to the server
        public static void DisplayCannotConnectMessageBox()
        {
            MessageBox.Show(
                    AppResources.NLBeamerConnectionProblemText,
                    AppResources.NLBeamerConnectionLostText,
                    MessageBoxButton.OK);
        }

        private void DisplayWrongQRCodeMessageBox()
        {
            MessageBox.Show(
                    AppResources.NLBeamerNoCorrectQrText,
                    AppResources.NLBeamerWrongQrText,
                    MessageBoxButton.OK);
        }

        /* DISPLAYING DIALOGS */
        private void DisplayUpdateYourDeviceMessageBox()
        {
            MessageBoxResult mbResult = MessageBox.Show(
                string.Format("{0}\n\n{1}", AppResources.NLBeamerSorryUpdateText, AppResources.NLBeamerFollowInstructionsText),
                AppResources.NLBeamerUpdateDeviceText,
                MessageBoxButton.OK);

            // Every result the box can return ends the app, so the user cannot continue on an
            // unsupported service version.
            if (mbResult == MessageBoxResult.OK || mbResult == MessageBoxResult.Cancel || mbResult == MessageBoxResult.None)
            {
                Application.Current.Terminate();
            }
        }

        private void DisplayUpdateToBlackMessageBox()
        {
            MessageBoxResult mbResult = MessageBox.Show(
                AppResources.NLBeamerUpdateLumiaBlackText,
                AppResources.NLBeamerUpdateDeviceText,
                MessageBoxButton.OK);

            // Every result ends the app, so the user cannot continue on unsupported firmware.
            if (mbResult == MessageBoxResult.OK || mbResult == MessageBoxResult.Cancel || mbResult == MessageBoxResult.None)
            {
                Application.Current.Terminate();
            }
        }

        private void DisplaySomethingWentWrongMessageBox()
        {
            // Queued to the dispatcher so it can be called from any thread, including the
            // unhandled-exception handler. The app terminates once the box is dismissed.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                MessageBox.Show(
                    AppResources.NLBeamerReopenAppText,
                    AppResources.NLBeamerSomethingWrongText,
                    MessageBoxButton.OK);

                Application.Current.Terminate();
            });
        }

        public static Windows.Foundation.Size GetScreenSize()
        {
            // Detect size
            double scaleFactor = 1;
            // ScaleFactor is a percentage. For example, a 480 x 800 content size at 150 becomes
            // 720 x 1200 physical pixels.
            scaleFactor = Application.Current.Host.Content.ScaleFactor / 100.0;

            return new Windows.Foundation.Size(
                Application.Current.Host.Content.ActualWidth * scaleFactor,
                Application.Current.Host.Content.ActualHeight * scaleFactor);
        }

        private bool IsFirmwareSupported(int revision)
        {
            OperatingSystem os = Environment.OSVersion;
            Version v = os.Version;

            // Only major version 8 is compared, so any other major version passes. For example,
            // build 8.0.9000 against a revision of 9500 fails, while 8.0.9500 passes.
            if ((v.Major == 8) && (v.Build < revision))
            {
                return false;
            }

            return true;
        }

        private bool IsServiceSupported(Version revision)
        {
            // A null version counts as unsupported.
            if (revision == null)
            {
                return false;
            }

            Version supportedRevision = AppSettings.SupportedServiceVersion;

            if (revision < supportedRevision)
            {
                return false;
            }

            return true;
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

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
            // The root visual is set only after the first navigation completes, which keeps the
            // splash screen up until then.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Handle reset requests for clearing the backstack
            RootFrame.Navigated += CheckForResetNavigation;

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

        private void CheckForResetNavigation(object sender, NavigationEventArgs e)
        {
            // If the app has received a 'reset' navigation, then we need to check
            // on the next navigation to see if the page stack should be reset
            if (e.NavigationMode == NavigationMode.Reset)
            {
                // Attached only after a reset and detaches itself, so only the navigation that
                // follows is affected.
                RootFrame.Navigated += ClearBackStackAfterReset;
            }
        }

        private void ClearBackStackAfterReset(object sender, NavigationEventArgs e)
        {
            // Unregister the event so it doesn't get called again
            RootFrame.Navigated -= ClearBackStackAfterReset;

            // Only clear the stack for 'new' (forward) and 'refresh' navigations
            if (e.NavigationMode != NavigationMode.New && e.NavigationMode != NavigationMode.Refresh)
                return;

            // For UI consistency, clear the entire page stack
            while (RootFrame.RemoveBackEntry() != null)
            {
                // RemoveBackEntry returns null once the back stack is empty, which ends the loop.
                // The loop body has nothing to do.
                ; // do nothing
            }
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
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }

                // Rethrows so that a bad resource value fails startup instead of running with the
                // wrong language or direction.
                throw;
            }
        }
    }
    #endregion
}
