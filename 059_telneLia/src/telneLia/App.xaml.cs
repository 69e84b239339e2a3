using System;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using telneLia.Resources;
using Windows.Storage;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Phone.Data.Linq;

using telneLia.Model;
using Microsoft.Phone.Info;
using lanmeVo;
using telneLia.PwdMigration;
using telneLia.ViewModel;
using System.Diagnostics;
            
namespace telneLia
{
    public partial class App : Application
    {
        public enum AccountType { Wireless, Slid, UVerse, Wireline, WirelineUVerse };
        /// <summary>
        /// Starts at NO_BLOCK until something assigns another value.
        /// </summary>
        public enum UpgrageMessageType { NO_BLOCK, SOFT_BLOCK, HARD_BLOCK };

        /// <summary>
        /// Heights are in pixels.
        /// </summary>
        public static double systemTrayHeight = 32.0;
        public static double headerBarHeight = 72.0;
        /// <summary>
        /// Also serves as the schema version written into the application info database; see
        /// initializeAppInfoDB.
        /// </summary>
        public static int APP_VERSION = 1;

        //tracking data
	    public string sessionId = "";
        public string dssStack = "";
        /// <summary>
        /// Kept separately from headerBarHeight, so changing one does not change the other.
        /// </summary>
        public GridLength hdrBarHeight = new GridLength(72);
        public LorvoTix lorvoTix = new LorvoTix();
        public string responseString = "";

        //CTN Landing Passthrough data
        public string webTokenCTN   = "";
        public string loginTypeCTN  = "";
        public string serverIdCTN   = "";
        public string loginIdCTN    = "";

        //migration data
        public UpgrageMessageType upgradeMessageType = UpgrageMessageType.NO_BLOCK;

        /// <summary>
        /// Assigned once in InitializePhoneApplication; null until the constructor has run it.
        /// </summary>
        public static PhoneApplicationFrame RootFrame { get; private set; }
	    public lanmeVo.webServiceClient webServClient;
        public bool hasLogginFromMobileRegister = false;

        public telneLia.Model.Login currentLogin;
        public bool savePasswordSelected = false;
        public bool autoLoginPerformed = false;
        public bool isWebCTN = false;
        public MainPage theMainPage = null;
       
        #region LOGINS DB

        private static LoginsViewModel loginsVM;

        /// <summary>
        /// Null until the constructor has run initializeLoginsDB.
        /// </summary>
        public static LoginsViewModel LoginsVM
        {
            get { return loginsVM; }
        }

        //Initial DB or database from an earlier version
        private void initializeLoginsDB()
        {
            // The logins file is opened with a password. The same connection string goes to the
            // view model below, so both open the same protected file; changing one without the
            // other leaves the view model unable to open it.
            string dataconnection = "Data Source=isostore:/Logins.sdf;Password='<LOGINS_DB_PASSWORD>';";

            using (var loginsDB = new telneLia.Model.LoginsDataContext(dataconnection))
            {
                // A new file is seeded with all five login types, GoPhone included. So the else
                // branch only has to add GoPhone to files created before that type existed.
                if (!loginsDB.DatabaseExists())
                {
                    loginsDB.CreateDatabase();

                    LoginType theLoginType;
                    theLoginType = new telneLia.Model.LoginType { Name = "Wireless" };
                    loginsDB.LoginTypes.InsertOnSubmit(theLoginType);

                    theLoginType = new telneLia.Model.LoginType { Name = "U-verse" };
                    loginsDB.LoginTypes.InsertOnSubmit(theLoginType);

                    theLoginType = new telneLia.Model.LoginType { Name = "Wireline" };
                    loginsDB.LoginTypes.InsertOnSubmit(theLoginType);

                    theLoginType = new telneLia.Model.LoginType { Name = "SLID" };
                    loginsDB.LoginTypes.InsertOnSubmit(theLoginType);

                    theLoginType = new telneLia.Model.LoginType { Name = "GoPhone" };
                    loginsDB.LoginTypes.InsertOnSubmit(theLoginType);

                    // Save changes to the database.
                    loginsDB.SubmitChanges();

                }
                else
                {
                    //Login Types: ensure GoPhone was entered on DB version 0
                    var query = 
                        from LoginType loginType in loginsDB.LoginTypes
                        where loginType.Name == "GoPhone"
                        select loginType;

                    // The query is materialized only so its rows can be counted.
                    var logintypes = new ObservableCollection<LoginType>(query);

                    // No GoPhone row means an older file, so it is added once. Later launches find
                    // it and insert nothing. If more than one GoPhone row exists, nothing changes
                    // here.
                    if (logintypes.Count == 0)
                    {
                        LoginType theLoginType = new telneLia.Model.LoginType { Name = "GoPhone" };
                        loginsDB.LoginTypes.InsertOnSubmit(theLoginType);
                        loginsDB.SubmitChanges();
                    }
                }
            }

            // Create the ViewModel for this application.
            loginsVM = new LoginsViewModel(dataconnection);
            // The view model is built after the setup context is disposed, so it loads the rows
            // that were just seeded or added.
            loginsVM.LoadCollectionsFromDatabase();
        }

        #endregion

        #region APP INFO


        //Values stored in the database
        //ApplicationInfo table
        // bool eulashown;
        //  - determines whether the EULA has been displayed yet, to determine if it should be displayed when answer comes from mobile redirect on app launch

        // bool alreadyBeenHere
        // - determines wheter the language selection was already made, to skip it

        private static ApplicationInfoViewModel appInfoVM;

        /// <summary>
        /// Null until the constructor has run initializeAppInfoDB.
        /// </summary>
        public static ApplicationInfoViewModel AppInfoVM
        {
            get { return appInfoVM; }
        }


        //Initial DB or database from an earlier version
        private void initializeAppInfoDB()
        {
            // Ready the database for use
            string dataconnection = "Data Source=isostore:/ApplicationInfo.sdf";

            using (var myDB = new ApplicationInfoDataContext(dataconnection))
            {
                if (!myDB.DatabaseExists())
                {
                    lanmeVoDebug.WriteLine("App -> initializeAppInfoDB : db not found, creating new one");
                    myDB.CreateDatabase();

                    DateTime theDate = DateTime.Now;
                    // A new database holds exactly one settings row. Every flag starts false, and
                    // the soft block reminder starts at the creation time.
                    ApplicationInfoItem newItem = new ApplicationInfoItem { EulaShown = false, AlreadyBeenHere = false, CoachingMarkersShown = false, SoftBlockReminder = theDate };
                    myDB.AppInfoItems.InsertOnSubmit(newItem);

                    myDB.SubmitChanges();

                    // Set the schema version of the new database
                    DatabaseSchemaUpdater dbUpdater = myDB.CreateDatabaseSchemaUpdater();
                    // New files are stamped with APP_VERSION, so the upgrade branch below is
                    // skipped on later launches.
                    dbUpdater.DatabaseSchemaVersion = APP_VERSION;
                    try
                    {
                        // An exception here is only logged, and startup continues.
                        dbUpdater.Execute();
                    }
                    catch (Exception ex)
                    {
                        lanmeVoDebug.WriteLine("App -> initializeAppInfoDB : exception " + ex.Message);
                    }




                }
                else
                {
                    DatabaseSchemaUpdater dbUpdater = myDB.CreateDatabaseSchemaUpdater();
                    lanmeVoDebug.WriteLine("App -> initializeAppInfoDB : db found, version is " + dbUpdater.DatabaseSchemaVersion);
                    // Only a file at schema version 0 is changed. For example, with APP_VERSION 1,
                    // a version 0 file gains the AlreadyBeenHere column and is stamped 1, and a
                    // version 1 file is left as it is. A file at any version other than 0 is not
                    // altered here.
                    if (dbUpdater.DatabaseSchemaVersion < APP_VERSION && dbUpdater.DatabaseSchemaVersion == 0)
                    {
                        dbUpdater.AddColumn<ApplicationInfoItem>("AlreadyBeenHere");
                        dbUpdater.DatabaseSchemaVersion = 1;
                        try
                        {
                            dbUpdater.Execute();
                        }
                        catch (Exception ex)
                        {
                            lanmeVoDebug.WriteLine("App -> initializeAppInfoDB : exception " + ex.Message);
                        }
                    }
                }
            }

            // Create the ViewModel for this application.
            appInfoVM = new ApplicationInfoViewModel(dataconnection);
            // Loaded after the using block closes, so it reads the stamped, upgraded file.
            appInfoVM.LoadCollectionsFromDatabase();

        }


        #endregion



        #region SITES DB

        private static SitesViewModel sitesVM;
        /// <summary>
        /// Null until the constructor has run initializeSitesDB.
        /// </summary>
        public static SitesViewModel SitesVM
        {
            get { return sitesVM; }
        }

        //Initial DB or database from an earlier version
        private void initializeSitesDB()
        {
            string dataconnection = "Data Source=isostore:/Sites.sdf";

            using (var sitesDB = new SitesDataContext(dataconnection))
            {
                // Sites are seeded only when the file is created. Existing installs never receive
                // entries added to this list.
                if (!sitesDB.DatabaseExists())
                {
                    sitesDB.CreateDatabase();

                    SiteThatNeedLaunchButton theSitesToNeedDialog;
                    // This single entry goes into a separate table from the browser-launch sites
                    // below.
                    theSitesToNeedDialog = new SiteThatNeedLaunchButton { SiteURL = "www.carrier.example/esupport" };
                    sitesDB.SitesThatNeedLaunchButton.InsertOnSubmit(theSitesToNeedDialog);

                    SiteToLaunchBrowser theSite;
                    theSite = new SiteToLaunchBrowser { SiteURL = "portal.carrier.example/" };
                    sitesDB.SitesToLaunchBrowser.InsertOnSubmit(theSite);

                    theSite = new SiteToLaunchBrowser { SiteURL = "www.carrier.example/gen/general?pid=11627" };
                    sitesDB.SitesToLaunchBrowser.InsertOnSubmit(theSite);

                    theSite = new SiteToLaunchBrowser { SiteURL = "www.carrier.example/Common/storefront/mobile/mobile_11627.html" };
                    sitesDB.SitesToLaunchBrowser.InsertOnSubmit(theSite);

                    theSite = new SiteToLaunchBrowser { SiteURL = "m.tvservice.example/" };
                    sitesDB.SitesToLaunchBrowser.InsertOnSubmit(theSite);

                    theSite = new SiteToLaunchBrowser { SiteURL = "home.carrier.example/learn/" };
                    sitesDB.SitesToLaunchBrowser.InsertOnSubmit(theSite);

                    theSite = new SiteToLaunchBrowser { SiteURL = "about.carrier.example/category/all_news.html" };
                    sitesDB.SitesToLaunchBrowser.InsertOnSubmit(theSite);

                    // Save changes to the database.
                    sitesDB.SubmitChanges();
                }
            }

            // Create the ViewModel for this application.
            sitesVM = new SitesViewModel(dataconnection);
            sitesVM.LoadCollectionsFromDatabase();
        }


        #endregion






        // Constructor
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Standard XAML initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Language display initialization
            InitializeLanguage();

            // The application info database is prepared before the logins and sites databases.
            // Password migration runs only after all three databases exist and their view models
            // are loaded.
            initializeAppInfoDB();
            initializeLoginsDB();
            initializeSitesDB();

            //Password migration
            telneLia.PwdMigration.AppInfoMigration.MigratePassword();

        }

        #region session logout

        /// <summary>
        /// Clears the current session. Afterwards currentLogin is null and webServClient is a new
        /// client, so callers never see a null client after logout.
        /// </summary>
        public void sessionLogout()
        {
            // Connections are cleared only when a login is active.
            if (this.currentLogin != null)
            {
                this.webServClient.ClearConnections();
            }
            this.webServClient = null;
            this.currentLogin = null;
            // A new client is created every time, whether or not a login was active.
            this.webServClient = new lanmeVo.webServiceClient();
        }
        #endregion 

        #region Code to execute when the application is launching (eg, from Start)

        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        #endregion

        #region Code to execute when the application is activated (brought to foreground)

        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // The main page or its wrapper may not be assigned yet when the app is reactivated, so
            // both are checked first.
            if (theMainPage != null && theMainPage.mainWrapperControl != null)
            {
                // Hides a progress overlay that may still be showing from before the app was
                // deactivated.
                theMainPage.mainWrapperControl.ProgressCanvas.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        #endregion

        #region Code to execute when the application is deactivated (sent to background)

        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        #endregion

        #region Code to execute when the application is closing (eg, user hit Back)

        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {

        }

        #endregion

        #region Code to execute if a navigation fails

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Breaks only under a debugger; otherwise a failed navigation is ignored here.
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        #endregion

        #region Code to execute on Unhandled Exceptions

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            lanmeVoDebug.WriteLine("App -> Application_UnhandledException : ");
            // Unhandled exceptions are only logged. e.Handled is never set, so the runtime's
            // default handling still applies.
            lanmeVoDebug.WriteLine("App -> Application_UnhandledException : " + (e.ExceptionObject.Message));

            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        #endregion

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            // Prevents the frame and its handlers from being created twice.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // This handler removes itself after the first navigation, so the root visual is set
            // only once.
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
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        /// <summary>
        /// A Reset navigation arms a one-shot handler that clears the back stack on the following
        /// navigation.
        /// </summary>
        private void CheckForResetNavigation(object sender, NavigationEventArgs e)
        {
            // If the app has received a 'reset' navigation, then we need to check
            // on the next navigation to see if the page stack should be reset
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Reset)
                RootFrame.Navigated += ClearBackStackAfterReset;
        }

        /// <summary>
        /// Fires at most once per Reset, because it unregisters itself before doing anything else.
        /// </summary>
        private void ClearBackStackAfterReset(object sender, NavigationEventArgs e)
        {
            // Unregister the event so it doesn't get called again
            RootFrame.Navigated -= ClearBackStackAfterReset;

            // Only clear the stack for 'new' (forward) and 'refresh' navigations
            if (e.NavigationMode != System.Windows.Navigation.NavigationMode.New && e.NavigationMode != System.Windows.Navigation.NavigationMode.Refresh)
                return;

            // For UI consistency, clear the entire page stack
            while (RootFrame.RemoveBackEntry() != null)
            {
                // RemoveBackEntry returns null once the stack is empty, which ends the loop.
                ; // do nothing
            }
        }

        #endregion
        #region Language development overrides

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
            // Must run after InitializePhoneApplication, because RootFrame is created there.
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
                RootFrame.Language = System.Windows.Markup.XmlLanguage.GetLanguage(AppResources.ResourceLanguage);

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

                // The exception is rethrown, so bad language resources stop startup instead of
                // leaving the frame partly configured.
                throw;
            }
        }


        #endregion



    }

 }
