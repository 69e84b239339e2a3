namespace TALLERIA
{
    using Phonebackup;
    using System;
    using System.Windows;
    using System.Windows.Navigation;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using com.tortatra.basis;
    using com.tortatra.phonebackupClient;
    using com.tortatra.app;
    using com.tortatra.service.sync;
    using com.quavizo.MelvoBex.ViewModel;
    using com.quavizo.MelvoBex;
    using com.quavizo.MelvoBex.model;
    using com.tortatra.service.phonebackupClient;
    using Logging;
    using System.Diagnostics;
    using Microsoft.Phone.Info;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using System.Threading;
    using TALLERIA.Sources;
    using IXNOTIAAppResources;
    using System.Threading.Tasks;

    public partial class App : Application
    {
        /// <summary>
        /// Prefix for log messages from this class.
        /// </summary>
        private const string TAG = "App - ";

        /// <summary>
        /// Delay in milliseconds between two checks for a received server push: 30000 ms is 30
        /// seconds.
        /// </summary>
        private const int TIME_THREAD_PROMPT_SAN = 30000;

        private volatile Thread threadPromptSan;
        /// <summary>
        /// Captured in the constructor, which runs on the UI thread, so the background prompt task
        /// can post work back to that thread.
        /// </summary>
        SynchronizationContext SyncContext;
        #region Constructeur
        /// <summary>
        /// Constructor for the Application object.
        /// <summary>
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Standard XAML initialization
            InitializeComponent();

            // Logging configuration
            LoggingHelper.SetZone(ZONE_TYPE.ZONE_INFO);
            // These logging flags are set before anything else runs, so start-up code is logged
            // with timestamps.
            LoggingHelper.LogToFile = true;
            LoggingHelper.ShowTimestamp = true;
            LoggingHelper.ShowMemoryUsage = false;
            LoggingHelper.ShowProcThreadId = false;

            // Phone-specific initialization
            InitializePhoneApplication();
            // This must run on the UI thread; the prompt thread depends on this context to reach
            // the UI.
            SyncContext = SynchronizationContext.Current;
            // The client is created before the databases because later handlers use Client and
            // context.
            createPhonebackupClientInstance();
            createDatabaseIxtaDor();
          }
        #endregion

        #region Propriétés
        /// <summary>
        /// The prompt loop reads this flag only after each sleep, so clearing it can take up to 30
        /// seconds to stop the loop.
        /// </summary>
        private volatile bool activateThreadPromptSan = true;

        /// <summary>
        /// True while a push prompt is open, so the loop does not open another one.
        /// </summary>
        private volatile bool promptSanShowing = false;

        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// <summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        public ContentManager Content { get; private set; }

        public AppServiceProvider Services { get; private set; }

        public Context context { get; private set; }

        public SyncObserver syncObserver { get; private set; }

        public PhonebackupClient Client { get; private set; }

        /// <summary>
        /// Indicates whether the account is deleting by the user
        /// </summary>
        public bool deleteAccount { get; set; }

        #endregion

        #region Method Handler

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // Launching starts the prompt thread and the sync service; Activated only restarts the
            // prompt thread.
            if (BAppConfig.DEBUG)
            {
                Log.d("App - Application_Launching");
            }
            #region Logging
            // INFO is always on; DEBUG and VERBOSE builds add more zones by OR-ing the flags.
            ZONE_TYPE zone = ZONE_TYPE.ZONE_INFO;
            if (BAppConfig.DEBUG)
            {
                zone |= ZONE_TYPE.ZONE_TRACE;
                zone |= ZONE_TYPE.ZONE_TRACE;
            }
            if (BAppConfig.VERBOSE)
            {
                zone |= ZONE_TYPE.ZONE_VERBOSE;
            }
            LoggingHelper.SetZone(zone);
            #endregion
            startThreadPromptSan();
            Client.StartService();

            // Unless the debug menu preference is set, the sync configuration goes back to "none"
            // on every launch.
            if (!(bool)(PhonebackupSyncCoreServices.getPreference(Client, "activateDebugMenu", false)))
            {
                DebugSettingsManager.updateCurrSyncConfig("none");
            }
            // Unsubscribing in Application_Closing works with a new delegate, because delegates
            // are equal when their target and method match.
            this.RootFrame.Obscured += new EventHandler<ObscuredEventArgs>(rootFrame_Obscured);
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("App - Application_Activated");
            }
            // On reactivation the handler is attached again, so the next navigation sets the root
            // visual and goes back to the splash page.
            this.RootFrame.Navigated += CompleteInitializePhoneApplication;
            startThreadPromptSan();
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("App - Application_Deactivated");
            }
            // The tile is updated before the service is suspended, while the client can still
            // report whether it is syncing.
            updateTile();
            Client.SuspendService();
            stopThreadPromptSan();
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("App - Application_Closing");
            }
            updateTile();
            // This stops the service fully; Deactivated only suspends it.
            Client.StopService();
            stopThreadPromptSan();
            this.RootFrame.Obscured -= new EventHandler<ObscuredEventArgs>(rootFrame_Obscured);
        }

        private void rootFrame_Obscured(object sender, ObscuredEventArgs e)
        {
            // Go back only if the screen is locked while the Guide is showing and there is a page
            // to return to.
            if (this.RootFrame.CanGoBack && e.IsLocked && Guide.IsVisible)	// In order to exit game
            {
                this.RootFrame.GoBack();
            }
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
            // This is logged even when no debugger is attached; the exception is not marked as
            // handled here.
            Log.e("App - RootFrame_NavigationFailed");
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {

            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
            Log.e("App - Application_UnhandledException : ", e.ExceptionObject.Message + "\n" + e.ExceptionObject.StackTrace);
        }
        #endregion



        /// <summary>
        /// Init the uid and useragent of the Phonebackup Client
        /// </summary>
        public void InitializeEngineWrapper()
        {
            Client.InitializeEngineWrapper();
        }

        /// <summary>
        /// The client is created with false, and context and syncObserver both come from this
        /// single client.
        /// </summary>
        private void createPhonebackupClientInstance()
        {
            Client = new PhonebackupClient(false);
            context = Client.context;
            syncObserver = new SyncObserver(context);
        }

        public void createDatabaseIxtaDor()
        {
            #region MelvoBex
            // The default rows are added only when the database file is created, never on later
            // starts.
            SharedDataViewModel sdvm = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf");
            if (!sdvm.SDContext.DatabaseExists())
            {
                sdvm.SDContext.CreateDatabase();

                RetrySettingsManager.add(new RetrySettings
                {
                    RetryTime1 = 0,
                    RetryTime2 = 0,
                    RetryTime3 = 0,
                    CurrentCheck = -1,
                    MaxErrorCount = 0
                });

                DebugSettingsManager.add(new DebugSettings
                {
                    IotUrl = "",
                    PreProdUrl = "",
                    TempUrl = "",
                    ProdUrl = "",
                    QaUrl = "",
                    IotUrlWifi = "",
                    PreProdUrlWifi = "",
                    TempUrlWifi = "",
                    ProdUrlWifi = "",
                    QaUrlWifi = "",
                    CurrSyncConfiguration = "none"
                });
            }
            #endregion

            #region MelvoBex

            // If this database already exists, only the launch date and the launched flag are
            // refreshed; the other preferences are kept.
            SharedDataViewModelIxtaDor sdvmatt = new SharedDataViewModelIxtaDor("Data Source=isostore:/IxtaDorSharedData.sdf");
            if (!sdvmatt.SDContext.DatabaseExists())
            {
                sdvmatt.SDContext.CreateDatabase();

                IxtaDorerancesManager.add(new IxtaDorerances
                {
                    IsApplicationLaunched = true,
                    ApplicationLastLaunchDate = DateTime.Now,
                    LastSyncDate = DateTime.Now,
                    NoSyncRepeatDays = 0,
                    NoSyncRepeatHoursOffset = 0,
                    LaunchSyncOnStart = false
                });
            }
            else
            {
                IxtaDorerancesManager.updateApplicationLastLaunchDate(DateTime.Now);
                IxtaDorerancesManager.updateIsApplicationLaunched(true);
            }
            #endregion
        }

        /// <summary>
        /// update the tile
        /// </summary>
        private void updateTile()
        {
            MelreVel.MelreVel agent = new MelreVel.MelreVel();
            // The default is true, so the tile is left unchanged until a firstLaunch preference is
            // stored as false.
            object firstLaunch = PhonebackupSyncCoreServices.getPreference(Client, "firstLaunch", true);
            if ((bool)firstLaunch)
            {
                return;
            }

            // When the background agent start flag is 1, the tile is left as it is.
            if (PhoneBackupPrefDatabase.FlagStateManager.getStartSyncBackgroundAgent() == 1)
                return;
            // While syncing, status 8197 is stored so that a later call that is not syncing takes
            // the 8197 branch and shows the same tile value, 4097.
            if (PhonebackupSyncCoreServices.isSyncing(Client))
            {
                agent.UpdateNotification(4097);
                PhoneBackupPrefDatabase.FlagStateManager.updateSyncStatus(8197);
                return;
            }

            // Statuses not listed here fall through to 4096.
            int status = PhoneBackupPrefDatabase.FlagStateManager.getSyncStatus();
            switch (status)
            {
                case 0:
                case 8214:
                case 8217:
                case 8225:
                case 8239:
                    agent.UpdateNotification(4100);
                    break;
                case 8197:
                    agent.UpdateNotification(4097);
                    break;
                default:
                    agent.UpdateNotification(4096);
                    break;
            }
        }

        /// <summary>
        /// Runs on its own thread. It sleeps first, so the first check happens 30 seconds after
        /// start.
        /// </summary>
        private void checkForReceivedSan()
        {
            while (activateThreadPromptSan)
            {
                Thread.Sleep(TIME_THREAD_PROMPT_SAN);
                if (!activateThreadPromptSan || threadPromptSan != Thread.CurrentThread)
                {
                    break;
                }

                int startSync = 0;
                int syncSource = 0;
                // Only mode 3 reads the flags. In modes 1 and 2, and any other mode, startSync
                // stays 0 and no prompt is shown.
                switch (AppConfig.TREAT_SAN_AFTER_MANUAL_SYNC)
                {
                    case 3:
                        startSync = PhoneBackupPrefDatabase.FlagStateManager.getStartSyncBackgroundAgent();
                        syncSource = PhoneBackupPrefDatabase.FlagStateManager.getSyncBackgroundAgentSource();
                        break;
                    case 1:
                        break;
                    case 2:
                        break;
                }

                if (startSync == 1
                    && syncSource == 2
                    && !promptSanShowing)
                {
                    promptSanShowing = true;
                    TaskFactory factory = Task.Factory;
                     // The message box blocks, so it runs on a pool task to keep this loop from
                     // waiting on the user.
                     factory.StartNew(() =>
                    {
                        // If Show throws, result stays None and the flags are reset as if the
                        // prompt had been cancelled.
                        MyMessageBoxResult result = MyMessageBoxResult.None;
                        try
                        {

         					result = MyMessageBox.Show(TextResources.Sync_page_prompt_text,
                                                   TextResources.Sync_page_prompt_caption,
                                                   TextResources.Sync_page_prompt_launch, TextResources.Sync_page_prompt_cancel);

           				}
     					catch(Exception e)
     					{
     						Log.e("checkForReceivedSan : - "+e.Message);
      					}

                        promptSanShowing = false;
                        switch (result)
                        {
                            case MyMessageBoxResult.Button1:
                                {
                                    // Send blocks until the UI thread runs the delegate. The
                                    // navigation itself is queued with BeginInvoke.
                                    SyncContext.Send(delegate(object userSuppliedState)
                                    {
                                        string initiator = "FromSAN";
                                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                                        {
                                            // The initiator query value tells the Sync page that
                                            // the sync came from the push prompt.
                                            RootFrame.Navigate(new Uri("/Sources/Pages/Sync.xaml?initiated=" + initiator, UriKind.Relative));
                                        });
                                    }, null);
                                }
                                break;
                            case MyMessageBoxResult.Button2:
                                // Declining clears both flags, so the next check does not prompt
                                // again for the same push.
                                resetSourceFlag();
                                break;
                            case MyMessageBoxResult.None:
                                resetSourceFlag();
                                break;
                        }
                    });
                }
            }
        }

        public void startThreadPromptSan()
        {
            // A new thread is created on every call. The earlier thread is not joined; it exits
            // after its next sleep because it is no longer the current prompt thread.
            threadPromptSan = new Thread(new ThreadStart(checkForReceivedSan));
            activateThreadPromptSan = true;
            threadPromptSan.Start();


        }

        public void stopThreadPromptSan()
        {
            activateThreadPromptSan = false;
        }

        private void resetSourceFlag()
        {
            PhoneBackupPrefDatabase.FlagStateManager.updateSyncBackgroundAgentSource(0);
            PhoneBackupPrefDatabase.FlagStateManager.updateStartSyncBackgroundAgent(0);
            MelreVel.MelreVel agent = new MelreVel.MelreVel();
            agent.UpdateNotification(4100);
        }


        /// <summary>
        /// Gets memory statistics from the system.
        /// </summary>
        /// <param name="current">Out int for current usage.</param>
        /// <param name="peak">Out int for peak usage.</param>
        public bool GetMemoryStatistics(out int current, out int peak, out int max)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "App - GetMemoryStatistics ");
            }

            // Passing true forces a full collection before the counters are read.
            GC.GetTotalMemory(true);
            // Reports peak memory usage up to 2GB.
            peak = (int)DeviceStatus.ApplicationPeakMemoryUsage;
            // Report current memory usage up to 2GB.
            current = (int)(DeviceStatus.ApplicationCurrentMemoryUsage);

            // // Report max allocation up to 2GB.
            max = (int)DeviceStatus.ApplicationMemoryUsageLimit;

            // This always returns true.
            return true;
        }


        private void InitializePhoneApplication()
        {
            // The guard keeps the frame and its handlers from being created twice.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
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
                RootVisual = RootFrame;

            ((PhoneApplicationFrame)(Application.Current.RootVisual)).Navigate(new Uri("/Sources/Pages/SplashPage.xaml", UriKind.Relative));

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #region Phone application initialization
        /// <summary>
        /// This is set only once, by InitializePhoneApplication.
        /// </summary>
        private bool phoneApplicationInitialized = false;
        #endregion
    }
}
