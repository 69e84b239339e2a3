using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Maps;
using Microsoft.Phone.Shell;
using Nokia.Maps.i18n;
using Nokia.Maps.Navigation;
using Nokia.Maps.Navigation.Mapper;
using Nokia.Maps.OneWorld;
using Nokia.Maps.Services;
using Nokia.Maps.Services.Analytics;
using Nokia.Maps.Services.Events;
using Nokia.Maps.UIComponents.Helper;
using Nokia.Maps.UIProcess;

namespace Nokia.Maps
{
    /// <summary>
    /// Provides application-specific behavior to supplement the default Application class.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Gets the application's current version.
        /// </summary>
        public static readonly Version Version = new AssemblyName(Assembly.GetExecutingAssembly().FullName).Version;

        /// <summary>
        /// Static so that StopStartupTimeCounter can be called from anywhere. It is set to null
        /// after the first stop, so later calls return 0.
        /// </summary>
        private static Stopwatch startupTimeCounter;

        /// <summary>
        /// Initializes a new instance of the App class.
        /// </summary>
        public App()
        {
            startupTimeCounter = new Stopwatch();
            startupTimeCounter.Start();
            // These values are read before InitializeComponent, so their static state is set up
            // before any XAML is parsed.
            bool isMapsDisabled = MapsSettings.IsMapsDisabled;
            double scaleFactor = ScreenHelper.ScaleFactor;
            InitializeComponent();

            // Ensure PhoneApplicationService
            if (PhoneApplicationService.Current == null)
            {
                // The constructor of PhoneApplicationService makes the new instance Current, so
                // the instance does not need to be kept here.
                new PhoneApplicationService();
            }

            // Ensure the singletons are created if needed
            var settings = SettingsService.Current;
            
            // Make sure the singletons are not disposed
            ApplicationLifetimeObjects.Add(PhoneApplicationService.Current);
            // Objects in ApplicationLifetimeObjects live and receive lifetime events for the whole
            // run of the app. The order sets the order in which they start, and MapService needs
            // the settings object created first.
            ApplicationLifetimeObjects.Add(settings);
            ApplicationLifetimeObjects.Add(new AccountService());
            ApplicationLifetimeObjects.Add(new MelsanorService());
            ApplicationLifetimeObjects.Add(new PlaceService());
            ApplicationLifetimeObjects.Add(new MapService(settings.SdkSettings));
            ApplicationLifetimeObjects.Add(new ShortenUrlService());
            ApplicationLifetimeObjects.Add(new AnalyticsService());

            if (PhoneApplicationService.Current != null)
            {
                PhoneApplicationService.Current.Launching += OnApplicationLaunching;
                PhoneApplicationService.Current.Activated += OnApplicationActivated;
                PhoneApplicationService.Current.Deactivated += OnApplicationDeactivated;
                PhoneApplicationService.Current.Closing += OnApplicationClosing;
            }

            // Crashes are reported to analytics only when both a message and a stack trace are
            // present.
            UnhandledException += OnApplicationUnhandledException;

            // Standard Silverlight initialization
            // Phone-specific initialization
            InitializePhoneApplication();

            if (RootFrame != null)
            {
                RootFrame.Navigated += OnPageNavigated;
            }

            // Show graphics profiling information while debugging
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution: Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                if (PhoneApplicationService.Current != null)
                {
                    PhoneApplicationService.Current.UserIdleDetectionMode =
                        IdleDetectionMode.Disabled;
                }
            }
        }

        /// <summary>
        /// Gets the Windows Phone root frame of the application that allows navigation between pages.
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Stops the startup time counter.
        /// </summary>
        /// <returns>The elapsed startup time in milliseconds, or 0 if the counter was already stopped.</returns>
        internal static long StopStartupTimeCounter()
        {
            if (startupTimeCounter == null)
            {
                return 0;
            }

            startupTimeCounter.Stop();
            long elapsed = startupTimeCounter.ElapsedMilliseconds;
            startupTimeCounter = null;
            return elapsed;
        }

        #region Event Handlers

        /// <summary>
        /// Occurs when the Microsoft.Phone.Shell.PhoneApplicationService.Launching event is raised.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">An object that contains event arguments.</param>
        protected virtual void OnApplicationLaunching(object sender, LaunchingEventArgs e)
        {
            // The frame template is applied first so the frame is ready before services are
            // configured.
            RootFrame.ApplyTemplate();
            var placeService = PlaceService.Current;
            var analyticsService = AnalyticsService.Current;
            if (placeService != null && analyticsService != null)
            {
                placeService.TrackingEnabled = analyticsService.AnalyticsEnabled;
            }
        }

        /// <summary>
        /// Occurs when the Microsoft.Phone.Shell.PhoneApplicationService.Activated event is raised.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">An object that contains event arguments.</param>
        protected virtual void OnApplicationActivated(object sender, ActivatedEventArgs e)
        {
            PlaceService.CheckForIncompleteUpload();

            if (RootFrame != null)
            {
                var mapper = RootFrame.UriMapper as NokiaUriMapper;
                if (mapper != null)
                {
                    mapper.RestoreTombstone();
                }
            }

            var placeService = PlaceService.Current;
            var analyticsService = AnalyticsService.Current;
            // AnalyticsService.Current is used here before the null check below, so that check
            // does not protect this call.
            analyticsService.PhoneServiceIsActivated();
            if (placeService != null && analyticsService != null)
            {
                placeService.TrackingEnabled = analyticsService.AnalyticsEnabled;
            }
        }

        /// <summary>
        /// Occurs when the Microsoft.Phone.Shell.PhoneApplicationService.Deactivated event is raised.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">An object that contains event arguments.</param>
        protected virtual void OnApplicationDeactivated(object sender, DeactivatedEventArgs e)
        {
            if (RootFrame != null)
            {
                var mapper = RootFrame.UriMapper as NokiaUriMapper;
                if (mapper != null)
                {
                    // Navigation state is saved on deactivation and restored in
                    // OnApplicationActivated when the app is brought back.
                    mapper.SaveTombstone();
                }
            }

            if (MapService.Current.MapControl != null)
            {
                // Disable the compass
                MapService.Current.MapControl.ResetToNorthUp();
            }

            // Pending statistics are flushed before the process may be tombstoned.
            LogMapEngineStatistics();
        }

        /// <summary>
        /// Occurs when the Microsoft.Phone.Shell.PhoneApplicationService.UnhandledException
        /// event is raised.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">An object that contains event arguments.</param>
        protected virtual void OnApplicationUnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
            if (e != null && e.ExceptionObject != null && AnalyticsService.Current != null)
            {
                string message = e.ExceptionObject.Message;
                string stackTrace = e.ExceptionObject.StackTrace;
                if (!string.IsNullOrEmpty(message) && !string.IsNullOrEmpty(stackTrace))
                {
                    var eventArgs = new Dictionary<object, object>
                    {
                        {AnalyticsService.NACObjectKeys.Activity, AnalyticsService.NACActivity.Exception},
                        {AnalyticsService.NACLogParameters.ExceptionMessage, message},
                        {AnalyticsService.NACLogParameters.ExceptionStackTrace, stackTrace},
                    };

                    AnalyticsService.Current.FireAnalyticsEvent(this, new AnalyticsEventArgs(eventArgs));
                }
            }
        }

        /// <summary>
        /// Occurs when the Microsoft.Phone.Shell.PhoneApplicationService.Closing event is raised.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">An object that contains event arguments.</param>
        private void OnApplicationClosing(object sender, ClosingEventArgs e)
        {
            LogMapEngineStatistics();
            MapControl.SpinDown();
        }


        /// <summary>
        /// Occurs when the system gets navigated.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// A System.Windows.Navigation.NavigationEventArgs that contains the event data.
        /// </param>
        private void OnPageNavigated(object sender, NavigationEventArgs e)
        {
            // Statistics are logged only on forward navigation to a new page that is not Main and
            // not an external app link. Back navigation does not log them.
            if (e.NavigationMode == NavigationMode.New
                && e.Uri != null
                && !string.IsNullOrEmpty(e.Uri.OriginalString)
                && !e.Uri.OriginalString.Contains("Main")
                && !e.Uri.OriginalString.Contains("app://external/"))
            {
                LogMapEngineStatistics();
            }
        }

        /// <summary>
        /// Logs the map engine statistics.
        /// </summary>
        private void LogMapEngineStatistics()
        {
            if (AnalyticsService.Current == null)
            {
                return;
            }

            var events = MapEngineStatistics.Current.RetrieveEvents();
            foreach (var stat in events)
            {
                // Keys and values are boxed to object to fit the dictionary type that
                // AnalyticsEventArgs takes.
                var eventArgs = stat.Parameters.ToDictionary(param => (object) param.Key, param => (object) param.Value);
                AnalyticsService.Current.FireAnalyticsEvent(this, 
                        new AnalyticsEventArgs(eventArgs)
                        {
                            EventType = AnalyticsService.NACActivity.NmaaStatistics,
                            Activity = stat.Name
                        });
            }
        }

        /// <summary>
        /// Handles the NavigationFailed event of the RootFrame control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// An argument which contains information about the event.
        /// </param>
        private void OnRootFrameNavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        #endregion Event Handlers

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        private void InitializePhoneApplication()
        {
            // The guard keeps a second call from creating another frame and registering the
            // handlers twice.
            if (phoneApplicationInitialized)
            {
                return;
            }
            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new MapTransitionFrame();
            // RootVisual is set only after the first navigation, so the splash screen stays
            // visible until then.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += OnRootFrameNavigationFailed;

            // Assign the URI-mapper class to the application frame.
            RootFrame.UriMapper = new NokiaUriMapper();

            // Wait for the RootFrame to load and apply the default language to the main app window
            RootFrame.Language = XmlLanguage.GetLanguage(Helper.GetCurrentLanguage.Name);

            RootFrame.Loaded += OnApplicationLoading;
            phoneApplicationInitialized = true;

            // Run the post-load work once the first page has loaded with the legal terms accepted
            NavigatedEventHandler listener = null;
            // While the terms are not yet accepted, this handler stays attached and runs on every
            // navigation. It detaches on the first navigation after acceptance.
            listener = (s, e) =>
            {
                if (SettingsService.Current.ApplicationSettings.FTUAccepted)
                {
                    RootFrame.Navigated -= listener;
                }

                PhoneApplicationPage page = ApplicationExtensions.GetCurrentPage(Application.Current);
                if (page != null)
                {
                    RoutedEventHandler pageLoaded = null;
                    pageLoaded = (ls, le) =>
                    {
                        // The acceptance flag is checked again when the page loads. Each loaded
                        // handler removes itself after it runs once.
                        if (SettingsService.Current.ApplicationSettings.FTUAccepted)
                        {
                            OnApplicationLoaded(ls);
                        }
                        page.Loaded -= pageLoaded;
                    };
                    page.Loaded += pageLoaded;
                }
            };
            RootFrame.Navigated += listener;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
            RootVisual = RootFrame;
        }

        #endregion Phone application initialization

        /// <summary>
        /// Called when the root frame for the application is loaded.
        /// </summary>
        /// <param name="sender">
        /// The source of the event that raised the routed event handler.
        /// </param>
        /// <param name="args">
        /// Arguments that provide additional specifics about the event that raised the routed event handler.
        /// </param>
        private void OnApplicationLoading(object sender, RoutedEventArgs args)
        {
            // Show the roaming warning at most every 29 days
            if (CommunicationHelper.CheckIsOnlineInRoaming())
            {
                DateTime lastShownAbroadNotification =
                    SettingsService.Current.ApplicationSettings.LastAbroadNotification;
                // The stored time is local time from DateTime.Now but is compared against UTC. The
                // gap is therefore off by the UTC offset, which is small next to 29 days. MinValue
                // means the warning was never shown.
                if (lastShownAbroadNotification == DateTime.MinValue ||
                    DateTime.Now.ToUniversalTime().Subtract(lastShownAbroadNotification).TotalDays > 29)
                {
                    // The time is saved before the dialog opens, so a dismissed or interrupted
                    // dialog still counts as shown.
                    SettingsService.Current.ApplicationSettings.LastAbroadNotification = DateTime.Now;
                    string caption = LocalizedResourceStrings.DIALOG_OFFLINE_ROAMING_TITLE;
                    string message = LocalizedResourceStrings.DIALOG_OFFLINE_ROAMING_MESSAGE;
                    MessageBox.Show(message, caption, MessageBoxButton.OK);
                }
            }

            if (SettingsService.Current.ApplicationSettings.FTUAccepted)
            {
                OnLegalAccepted();
            }
            else
            {
                // Waits for the terms to be accepted. The handler removes itself on the first
                // change that sets the flag to true, so defaults are applied only once.
                System.ComponentModel.PropertyChangedEventHandler handler = null;
                handler = new System.ComponentModel.PropertyChangedEventHandler((s, e) =>
                {
                    if (e.PropertyName == "FTUAccepted" && SettingsService.Current.ApplicationSettings.FTUAccepted)
                    {
                        SettingsService.Current.ApplicationSettings.PropertyChanged -= handler;
                        OnLegalAccepted();
                    }
                });
                SettingsService.Current.ApplicationSettings.PropertyChanged += handler;
            }

            // Detached so that a later Loaded event does not repeat the roaming check or register
            // the handler again.
            RootFrame.Loaded -= OnApplicationLoading;
        }

        /// <summary>
        /// Called when the first-time user experience has been accepted.
        /// </summary>
        private void OnLegalAccepted()
        {
            // When the restored state is a map navigation message, the defaults are skipped so
            // they do not overwrite the map position that message sets.
            if (!(Storage.GetState() is MapNavigationMessage))
            {
                MapService.Current.ApplyDefaults();
            }
        }

        /// <summary>
        /// Performs additional operation after the whole application has loaded.
        /// </summary>
        /// <param name="sender">Loaded sender object.</param>
        private void OnApplicationLoaded(object sender)
        {
            // The follow-up work is delayed about one second after the page loads, so the first
            // render is not held up. The Tick handler removes itself, so the work runs only once.
            DispatcherTimer timer = new DispatcherTimer();
            EventHandler listener = null;
            listener = (s, e) =>
            {
                timer.Tick -= listener;
                if (timer.IsEnabled)
                {
                    timer.Stop();
                }
                timer = null;

                var page = sender as PhoneApplicationPage;
                // Positioning is not checked on these pages.
                if (page != null && !(page is PlaceDetails) && !(page is Nearby) && !(page is Directions) && !(page is ManageMapsPage))
                {
                    // Don't check for location setting on walk guidance (BUG_ID:55375).
                    if (!(page is WalkGuidancePage) || NokiaUriMapper.EntryPoint == AppEntrypoint.Main)
                    {
                        LocationHelper.CheckPositioningEnabled(true, true);
                    }
                }

                ShellTileHelper.CleanupTiles();

                // Venues stay off until the terms are accepted. If they start off, a one-time
                // handler turns them on when FTUAccepted next changes.
                MapService.Current.MapControl.AreVenuesEnabled = SettingsService.Current.ApplicationSettings.FTUAccepted;

                if (!MapService.Current.MapControl.AreVenuesEnabled)
                {
                    System.ComponentModel.PropertyChangedEventHandler handler = null;
                    handler = new System.ComponentModel.PropertyChangedEventHandler((ss, aa) =>
                    {
                        if (aa.PropertyName == "FTUAccepted")
                        {
                            SettingsService.Current.ApplicationSettings.PropertyChanged -= handler;
                            MapService.Current.MapControl.AreVenuesEnabled = true;
                        }
                    });
                    SettingsService.Current.ApplicationSettings.PropertyChanged += handler;
                }

                // Favorites are fetched after the silent sign-in finishes, whatever its result.
                // The fetch is sent back to the UI thread.
                AccountService.Current.SignInSilentlyAsync().ContinueWith(_ =>
                    Deployment.Current.Dispatcher.EnsureSync(FavoritesHelper.FetchFavorites));
            };
            timer.Tick += listener;

            timer.Interval = TimeSpan.FromMilliseconds(1000);
            timer.Start();
        }
    }
}
