using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Maps;
using Drive.FrameworkExtensions;
using Drive.Services.Interfaces;
using Drive.Presenters.Pages;
using Drive.Services;
using Drive.Pages;
using Drive.Utils;
using Drive.Pages.MapOptions;
using System.Globalization;

namespace Drive
{
    /// <summary>
    /// Provides application specific behavior to supplement the default Application class.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Guards InitializePhoneApplication so it runs once; running it twice would attach the
        /// frame's navigation handlers twice.
        /// </summary>
        private bool phoneApplicationInitialized;

        /// <summary>
        /// Event raised when the application is navigating from page 
        /// </summary>
        public event EventHandler<NavigatingCancelEventArgs> NavigatingFromApplication;

        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Standard XAML initialization
            InitializeComponent();

            bool isMapsDisabled = MapsSettings.IsMapsDisabled;

            ApplicationService.Initialize();            

            // Phone-specific initialization
            InitializePhoneApplication();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // Clears the flag set in Application_RunningInBackground, because the app is in the
            // foreground again.
            ApplicationContext.Services.AppSettings.RunningInBackground = false;

            // IsApplicationInstancePreserved is false when the process was tombstoned and its
            // in-memory state was lost, and Resume needs to know which case it is.
            bool tombstoned = !e.IsApplicationInstancePreserved;
            Drive.Services.ApplicationService.Resume(tombstoned);

            if (ApplicationContext.Services.AppSettings.AnalyticsEnabled)
            {
                ApplicationContext.Services.Analytics.Activate();
            }

            ApplicationContext.Services.NoAService.SignIn(true, false);
            ApplicationContext.Services.FavoritesService.RetrieveFavorites();

            // Only a preserved instance still has its current page and presenter in memory. After
            // tombstoning, the page is rebuilt through navigation, which goes through
            // OnRootFrameNavigated.
            if (!tombstoned && (RootVisual != null))
            {
                PhoneApplicationFrame rootFrame = RootVisual as PhoneApplicationFrame;

                Object currentFrameContent = rootFrame == null ? null : rootFrame.Content;
                ApplicationPage applicationPage = currentFrameContent as ApplicationPage;

                bool isPage = applicationPage != null;
                bool hasPresenter = isPage && !string.IsNullOrEmpty(applicationPage.Presenter);
                bool hasLoadedPresenter = hasPresenter && applicationPage.PresenterLoaded;

                if (isPage)
                {
                    // Only pages whose presenter is already attached get the resume event.
                    // hasLoadedPresenter already implies hasPresenter.
                    if (hasPresenter && hasLoadedPresenter)
                    {
                        applicationPage.FireResumingFromBackgroundEvent();
                    }
                }
            }
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            ApplicationService.Suspend();

            if (ApplicationContext.Services.AppSettings.AnalyticsEnabled)
            {
                ApplicationContext.Services.Analytics.Deactivate();
            }
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            ApplicationService.Shutdown();
        }

        // Code to execute if the application is running in background
        private void Application_RunningInBackground(object sender, RunningInBackgroundEventArgs args)
        {
            IServiceFactory serviceFactory = ApplicationContext.Services;

            serviceFactory.AppSettings.RunningInBackground = true;

            // Disables CBE if power saving mode is enalbed and there is no running
            // navigation
            if (serviceFactory.AppSettings.GPSPowerSavingEnabled && !serviceFactory.Guidance.IsNavigating)
            {
                // Otherwise either power saving is off or guidance is running, so background
                // operation continues.
                ApplicationService.DisableCBE();
            }
            else
            {
                ApplicationService.RunningInBackground();
            }
        }


        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
            else
            {
                // The crash log is written only outside the debugger and only when the feature
                // switch is on. CompleteInitializePhoneApplication offers the file on the next
                // start.
                if (FeatureSwitcher.IsEnabled(FeatureSwitcher.Feature.WriteLogOnCrash))
                {
                    CrashLogger.LogErrorToFile(e); 
                }
            }
        }

        // Connect the Phone Application's navigation to this root level object.
        void OnRootFrameNavigated(object sender, NavigationEventArgs e)
        {
            ApplicationPage applicationPage = e.Content as ApplicationPage;

            bool isPage = applicationPage != null;
            bool hasPresenter = isPage && !string.IsNullOrEmpty(applicationPage.Presenter);
            bool hasLoadedPresenter = hasPresenter && applicationPage.PresenterLoaded;

            // If the page has a presenter and it has not been initialized,
            // let's initialize it and refresh its bindings.
            if (isPage && hasPresenter && !hasLoadedPresenter)
            {
                // Presenter holds a type name. Type.GetType returns null for a name it cannot
                // resolve, and LoadPresenterInstance then throws.
                Type presenterType = Type.GetType(applicationPage.Presenter);
                ApplicationPagePresenter presenter = LoadPresenterInstance(presenterType);

                if (presenter != null)
                {
                    presenter.SetApplicationPage(applicationPage);
                    // Marking the page means returning to the same page instance does not create a
                    // second presenter.
                    applicationPage.PresenterLoaded = true;
                }
            }

            // register the OnNavigatingFromPage method for round up, this will be called when a navigation occur
            // and provide event args with navigation uri if the navigation is into another Application
            if (isPage)
            {
                //  Remove the handler, we don't want to register it twice in case we navigate to the same page twice
                applicationPage.NavigatingFrom -= OnNavigatingFromPage;
                applicationPage.NavigatingFrom += OnNavigatingFromPage;
            }

            // update the carlocation session depending of the visited pages during navigation
            UpdateCarLocationSavingSession(e.Uri);
        }

        // Handle navigation, trigger the RoundUp order
        private void OnNavigatingFromPage(object sender, NavigatingCancelEventArgs e)
        {
            MapOptionsPage mapOptionsPage = sender as MapOptionsPage;
            // Opening manage maps from map options goes to an external address but is not reported
            // as leaving the application.
            bool isManageMaps = (mapOptionsPage != null && mapOptionsPage.IsOpeningManageMaps);

            if (this.NavigatingFromApplication != null
                && NavigationHelper.IsExternalAddress(e.Uri)
                && !isManageMaps)
            {
                this.NavigatingFromApplication(sender, e);
            }
        }

        // change the state of the autosaver in function of the visited page
        private void UpdateCarLocationSavingSession(Uri uri)
        {
            // Lowercased so the check in IsCarLocationPage ignores case. A null uri stays null.
            String currentUri = (uri == null) ? null : uri.ToString().ToLowerInvariant();

            // Saving stops on the car location page and when going to an external address. Every
            // other page, including a null uri, starts a session.
            if (IsCarLocationPage(currentUri) || (uri != null && NavigationHelper.IsExternalAddress(uri)))
            {
                ApplicationContext.Services.CarLocationAutoSaver.StopSession();
            }
            else
            {
                ApplicationContext.Services.CarLocationAutoSaver.StartSession();
            }
        }

        // return true if the uri matches the car location uri
        private static Boolean IsCarLocationPage(String uri)
        {
            // This is a substring match, so any uri containing the text anywhere counts, query
            // string included.
            return (uri != null && uri.Contains("mycarlocation"));
        }

        // Initialize a presenter instance
        private ApplicationPagePresenter LoadPresenterInstance(Type presenterType)
        {
            // The cast throws InvalidCastException if the named type is not an
            // ApplicationPagePresenter.
            ApplicationPagePresenter presenter = 
                (ApplicationPagePresenter)Activator.CreateInstance(presenterType);
            return presenter;
        }

        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
            {
                return;
            }

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new Controls.Toolkit.TransitionFrame();
            // The background brush is set only in the light theme. In the dark theme the frame
            // background is left null.
            RootFrame.Background = ((Visibility)Resources["PhoneLightThemeVisibility"] == Visibility.Visible) ? 
                Resources["UI_Application_Background_Brush"] as System.Windows.Media.Brush : null;

            // Handlers run in subscription order, so on the first navigation the frame becomes
            // RootVisual before OnRootFrameNavigated attaches the presenter.
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            // Add handler for navigation failure
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Handle navigation to load presenter
            RootFrame.Navigated += OnRootFrameNavigated;

            RootFrame.UriMapper = new Utils.UriMapper();

            SetupFlowDirection();

            phoneApplicationInitialized = true;
        }

        private void SetupFlowDirection()
        {
            string culture = CultureInfo.CurrentUICulture.Name;

            // Only these exact culture names switch to right-to-left. Other regions of the same
            // languages stay left-to-right.
            bool rtl = culture == "ar-SA" ||
                      culture == "fa-IR" ||
                      culture == "he-IL";

            RootFrame.FlowDirection = rtl ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Runs on the first Navigated only. Showing the frame replaces the splash screen, and
            // the handler then unsubscribes itself.
            if (RootVisual != RootFrame)
            {
                RootVisual = RootFrame;
            }

            AnalyticsHelper.LogStartupSettingsEvent(e.NavigationMode, e.Uri);

            RootFrame.Navigated -= CompleteInitializePhoneApplication;

            // A crash file written by Application_UnhandledException in an earlier run is offered
            // here, after the first page is shown.
            if (CrashLogger.HasUnsentCrashReportFile())
            {
                CrashLogger.PromptCrashReport();
            }
        }
    }
}
