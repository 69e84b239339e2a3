/*
 * Acts as the startup screen that decides which page the app opens on once the sync engine is
 * ready. The Loaded handler starts engine initialisation in the background, and the page then
 * reacts to broadcasts. An engine-retained broadcast hands over to the ongoing-sync page. An
 * engine-released one runs engineReady, which either deletes the account or asks the service for
 * the SIM swap status, whose answer picks the first-use, migration or normal path. The first-use
 * and migration paths ask the subscription service whether the subscriber is valid, and its answer
 * returns through GotResponse, which relies on isSimSwap and _step having been set earlier on the
 * SIM-result path. All navigation is queued on the UI dispatcher.
 */
using Microsoft.Phone.Controls;

using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Diagnostics;

using Microsoft.Devices;
using com.tortatra.service.phonebackupClient;

using com.tortatra.app;
using com.tortatra.service.sync;
using com.tortatra.service.impl;
using Phonebackup;
using Microsoft.Phone.Scheduler;
using System.Windows.Threading;
using com.tortatra.backgroundagent;
using MelreVel;
using Microsoft.Xna.Framework.Media;
using com.quavizo;
using com.quavizo.MelvoBex;
using PhoneBackupPrefDatabase;
using com.quavizo.app;
using System.Threading.Tasks;
using IXNOTIAAppResources;
using System.Threading;
using System.Xml.Schema;
using com.tortatra.basis;

namespace TALLERIA.Sources.Pages
{
    public partial class SplashPage : PhoneApplicationPage, IIntentReceiver
    {
        /// <summary>
        /// Prefix joined to several of this page's log messages.
        /// </summary>
        private const string TAG = "SplashPage - ";
        public const string INITIATED_SPLASH = "FromSplash";

        /// <summary>
        /// Query-string key read in OnNavigatedTo. Of its values, only ACCOUNT_ACTION_DELETE
        /// changes behaviour, by setting the app-wide deleteAccount flag that engineReady checks.
        /// </summary>
        public const string ACCOUNT_ACTION = "accountaction";
        public const string ACCOUNT_ACTION_ADD = "add";
        public const string ACCOUNT_ACTION_MANAGE = "manage";
        public const string ACCOUNT_ACTION_SYNC = "sync";
        public const string ACCOUNT_ACTION_DELETE = "delete";

        /// <summary>
        /// Values of the "initiated" query-string parameter. NOSYNC passes the stored no-sync
        /// repeat days back to the preferences manager, and NOLAUNCH is accepted with no action.
        /// </summary>
        public const string INITIATED_DISCOVERYMODE_NOLAUNCH = "FromDmNoLaunch";
        public const string INITIATED_DISCOVERYMODE_NOSYNC = "FromDmNoSync";

        /// <summary>
        /// Context, app and client are taken from the App instance and refreshed on each navigation
        /// to the page. The client carries the preference reads and writes and the service
        /// broadcasts.
        /// </summary>
        private Context _context = null;
        private App _myApp = null;

        private IPhonebackupClient _client = null;

        private ContactStoreUtils _contactStoreUtils;

        /// <summary>
        /// Set only when checkMigration actually migrates. It then forces the secondary-tile offer
        /// in the GoTo helpers and in LaunchCreateTile.
        /// </summary>
        private bool _needMigration = false;
        private MigrationFgToBg _migrationFgToBg = null;
        /// <summary>
        /// Filled from the SIM-ready broadcast. GotResponse and IsFirstUse read it later to treat a
        /// changed SIM as a first use.
        /// </summary>
        private bool isSimSwap = false;
        /// <summary>
        /// Records which path sent the subscription check, FIRST_USE or MIGRATION, so GotResponse
        /// knows whether a valid answer should continue with nextCheck.
        /// </summary>
        private Step _step = Step.NO_OP;

        /// <summary>
        /// Set by the SIM-ready broadcast and polled by engineReady's two-second wait.
        /// </summary>
        private bool _simSwapStatusReceived = false;

        // Constructor
        public SplashPage()
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "SplashPage - SplashPage() start");
            }

            InitializeComponent();
            _myApp = (App)App.Current;
            _context = _myApp.context;
            _client = _myApp.Client;

            // Register SimReady Broadcast receiver
            _context.registerIntentReceiver(this, PhonebackupSyncCoreServices.ACTION_SIM_READY_RESULT);

            // Register EngineRetained Broadcast receiver
            _context.registerIntentReceiver(this, PhonebackupSyncCoreServices.ACTION_ENGINE_YET_RETAINED);

            // Register EngineReleased Broadcast receiver
            _context.registerIntentReceiver(this, PhonebackupSyncCoreServices.ACTION_ENGINE_RELEASED);

            //Instanciate ContactStoreUtils
            _contactStoreUtils = new ContactStoreUtils();

            // Engine start waits for the Loaded event, so the receivers registered above are in
            // place before initialisation begins.
            Loaded += new RoutedEventHandler(SplashPage_Loaded);
        }

        private void SplashPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "SplashPage - SplashPage_Loaded");
            }

            // Starts engine initialisation off the UI thread. The page then waits for the engine
            // retained or released broadcasts registered in the constructor and in OnNavigatedTo.
            Task.Factory.StartNew(()=> _myApp.InitializeEngineWrapper());

            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "SplashPage - SplashPage_Loaded  InitializeEngineWrapper end");
            }

        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            string action = string.Empty;
            // Cleared on every arrival, so engineReady only accepts a SIM answer that arrives
            // after this navigation and not one left from an earlier visit.
            _simSwapStatusReceived = false;
            _myApp = (App)App.Current;
            _context = _myApp.context;
            _client = _myApp.Client;

            // OnNavigatingFrom unregisters the receivers, so they are registered again on each
            // arrival: a return to this page waits for the engine's broadcasts as the first visit does.
            _context.registerIntentReceiver(this, PhonebackupSyncCoreServices.ACTION_SIM_READY_RESULT);
            _context.registerIntentReceiver(this, PhonebackupSyncCoreServices.ACTION_ENGINE_YET_RETAINED);
            _context.registerIntentReceiver(this, PhonebackupSyncCoreServices.ACTION_ENGINE_RELEASED);

            // Debug only: when the settings menu is enabled, the sync account URL is overridden
            // with the server chosen in the debug settings.
            if (AppConfig.ENABLE_SETTING_OPTION_MENU && BAppConfig.DEBUG)
            {
                // Fetch the server details set by the user for debug purpose.
                String soapUrl = "";

                String currSyncConfig = DebugSettingsManager.getCurrSyncConfig();
                if (currSyncConfig != null)
                {
                    // Each known configuration name picks its URL. An unknown name reaches the
                    // default case and leaves soapUrl empty, so the account is not changed.
                    switch (currSyncConfig)
                    {
                        case "manual":
                            {
                                soapUrl = DebugSettingsManager.getTempUrl();
                                string syncUrl = DebugSettingsManager.getManualSoapUrl();
                                break;
                            }
                        case "preprod":
                            {
                                soapUrl = DebugSettingsManager.getPreProdUrl();
                                string syncUrl = DebugSettingsManager.getProdSoapUrl();
                                break;
                            }
                        case "iot":
                            {
                                soapUrl = DebugSettingsManager.getIotUrl();
                                string syncUrl = DebugSettingsManager.getIOTSoapUrl();
                                break;
                            }
                        case "prod":
                            {
                                soapUrl = DebugSettingsManager.getProdUrl();
                                string syncUrl = DebugSettingsManager.getProdSoapUrl();
                                break;
                            }
                        default:
                            break;
                    }

                }
                if (soapUrl != null && soapUrl.Length > 0)
                {
                    String currBuildType = DebugSettingsManager.getCurrSyncConfig();

                    // The same URL is set for both the 3G and the Wi-Fi endpoint, with an empty
                    // login and password.
                    Intent i = new Intent(SyncCoreServices.ACTION_SET_SYNC_ACCOUNT);
                    i.putExtra("SyncAccountLogin", "");
                    i.putExtra("SyncAccontPassword", "");
                    i.putExtra("SyncAccountUrl3g", soapUrl);
                    i.putExtra("SyncAccountUrlWifi", soapUrl);
                    PhonebackupSyncCoreServices.setSyncAccount(_client, i);
                }
            }
            String initiated = null;
            if (this.NavigationContext.QueryString.TryGetValue("initiated", out initiated))
            {
                switch (initiated)
                {
                    case INITIATED_DISCOVERYMODE_NOLAUNCH:
                        break;
                    case INITIATED_DISCOVERYMODE_NOSYNC:
                        // Calls updateNoSyncRepeatDays with the value that getNoSyncRepeatDays
                        // returns.
                        IxtaDorerancesManager.updateNoSyncRepeatDays(IxtaDorerancesManager.getNoSyncRepeatDays());
                        break;
                    default:
                        break;
                }
            }

            if (this.NavigationContext.QueryString.TryGetValue(ACCOUNT_ACTION, out action))
            {
                switch (action)
                {
                    case ACCOUNT_ACTION_ADD:
                    case ACCOUNT_ACTION_MANAGE:
                    case ACCOUNT_ACTION_SYNC:
                        break;
                    case ACCOUNT_ACTION_DELETE:
                        // The flag is kept on App rather than on this page, and engineReady reads
                        // it after the engine-released broadcast. The other actions fall through
                        // with no effect.
                        _myApp.deleteAccount = true;
                        break;
                }
            }

            // The bar stays visible until GotResponse hides it. Paths that never send the
            // subscription check leave it shown.
            SetProgressBarVisibility(true);
        }

        /**
         * This method is called when the page stops being displayed.
         */
        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "SplashPage - OnNavigatingFrom");
            }


            // Receivers are removed on every departure, matching the registration in
            // OnNavigatedTo, so engine broadcasts received while another page is shown do not
            // drive this page.
            base.OnNavigatingFrom(e);

            // Unregister Intent broadcasters
            _context.unregisterIntentReceiver(this, PhonebackupSyncCoreServices.ACTION_SIM_READY_RESULT);
            _context.unregisterIntentReceiver(this, PhonebackupSyncCoreServices.ACTION_ENGINE_YET_RETAINED);
            _context.unregisterIntentReceiver(this, PhonebackupSyncCoreServices.ACTION_ENGINE_RELEASED);
        }

        // This methode goes to SyncPage
        private void GoToSyncPage()
        {
            // Navigates unless a secondary tile is created here. When a migration ran or the tile
            // flag is 1, LaunchCreateTile is tried, and a true result leaves the page where it is.
            // Example: with the flag at 0 and no migration, the tile step is skipped and
            // navigation happens at once.
            bool callHomepage = true;

            // The default is 0 here, unlike the default of 1 in LaunchCreateTile, so an unset flag
            // alone does not offer a tile on this path. The cast expects the stored value to be an
            // int.
            object beta = PhonebackupSyncCoreServices.getPreference(_client, "displaymessageboxtile", 0);
            int beta_tile = (int)beta;

            if (_needMigration || (beta_tile == 1))
            {
                callHomepage = !LaunchCreateTile();
            }

            if (callHomepage)
            {
                // Queued on the UI dispatcher so the method can be called from broadcast or
                // callback code. RemoveBackEntry then drops the newest back-stack entry.
                Dispatcher.BeginInvoke(() =>
                    {
                        NavigationService.Navigate(new Uri("/Sources/Pages/Sync.xaml?initiated=FromSplash", UriKind.Relative));
                        NavigationService.RemoveBackEntry();
                    });
            }
        }

        // This methode goes to BackUP and Restore Main Page
        private void GoToMainPage()
        {
            bool callHomepage = true;

            // Same tile rule as GoToSyncPage, ending on the main menu instead.
            object beta = PhonebackupSyncCoreServices.getPreference(_client, "displaymessageboxtile", 0);
            int beta_tile = (int)beta;

            if (_needMigration || (beta_tile == 1))
            {
                callHomepage = !LaunchCreateTile();
            }

            if (callHomepage)
            {
                Dispatcher.BeginInvoke(() =>
                    {
                        NavigationService.Navigate(new Uri("/Sources/Pages/MainMenu.xaml?initiated=FromSplash", UriKind.Relative));
                        NavigationService.RemoveBackEntry();
                    });
            }
        }

        // This method goes to the First Use Exsisting Options Page
        private void GoToExstfirstusePage()
        {
            // The first-use pages call LaunchCreateTile without checking the flag and ignore its
            // result, so they navigate whether or not a tile was made. If the flag was never
            // stored, the default of 1 in LaunchCreateTile lets it create a tile.
            LaunchCreateTile();

            Dispatcher.BeginInvoke(() =>
                {
                    NavigationService.Navigate(new Uri("/Sources/Pages/Exstfirstuse.xaml", UriKind.Relative));
                    NavigationService.RemoveBackEntry();
                });
        }

        // This method goes to RemoveExistingContactsPage
        private void GoToRemoveContactsPage()
        {
            // Same pattern as the other first-use pages: a tile attempt first, then navigation
            // regardless of the result.
            LaunchCreateTile();

            Dispatcher.BeginInvoke(() =>
                {
                    NavigationService.Navigate(new Uri("/Sources/Pages/RemoveExistingContacts.xaml", UriKind.Relative));
                    NavigationService.RemoveBackEntry();
                });
        }

        // This method goes to First Use Welcome Page
        private void GoToFirstUseWelcomePage()
        {
            LaunchCreateTile();

            Dispatcher.BeginInvoke(() =>
                {
                    NavigationService.Navigate(new Uri("/Sources/Pages/FirstUseWelcome.xaml", UriKind.Relative));
                    NavigationService.RemoveBackEntry();
                });
        }

        // This method goes to Max Error Retry Page
        private void GoToMaxRetryPage()
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/MaxErrors.xaml", UriKind.Relative));
                NavigationService.RemoveBackEntry();
            });
        }


        // This method goes to the Other Errors Page
        private void GoToErrorPage(string aErrorType, string msg)
        {
            Dispatcher.BeginInvoke(() =>
            {
                // The message is appended to the query string as given, so the error page receives
                // the SOAP fault text or an empty string.
                NavigationService.Navigate(new Uri("/Sources/ErrorPages/OtherError.xaml?errortype=" + aErrorType + "&message=" + msg, UriKind.Relative));
                NavigationService.RemoveBackEntry();
            });
        }

        /// <summary>
        /// Marks the first launch as done and stores the SIM number before showing the main menu,
        /// so IsFirstUse returns false on the next start. An exception is only logged, and the
        /// splash page stays shown.
        /// </summary>
        private void GoToNextPage(bool needToInitiate)
        {
            try
            {
                // firstLaunch is set to false
                PhonebackupSyncCoreServices.setPreference(_client, "firstLaunch", false);

                PhonebackupSyncCoreServices.saveSimNumber(_client);

                GoToMainPage();
            }
            catch (System.Exception ex)
            {
                Log.e(TAG + "GoToNextPage - Exception : " + ex.Message);
            }
        }

        private void SetProgressBarVisibility(bool makeVisible)
        {
            if (makeVisible)
            {
                ProvisioningProgressBar.Visibility = Visibility.Visible;
            }
            else
            {
                ProvisioningProgressBar.Visibility = Visibility.Collapsed;
            }
        }

        /**
         * Sending broadcast to check if the subscription is valid or not.
         */
        private void SendIsValidSubBroadCast()
        {
            // The callback travels inside the broadcast itself. SubscribeServiceManager answers by
            // calling GotResponse with either a reply Intent or an exception.
            Action<Intent, Exception> _callback = new Action<Intent, Exception>(GotResponse);

            Intent broadcast = new Intent(SubscribeServiceManager.ACTION_IS_VALID_SUBSCRIBER);
            broadcast.putExtra(SubscribeServiceManager.CALLBACK_ACTION, _callback);
            _context.sendBroadcast(broadcast);
        }

        /**
         * Handle valid or  invalid response.
         *
         * @param outIntent Intent returned by SubscribeService.
         * @param ex in case of unexpected exception.
         */
        public void GotResponse(Intent outIntent, Exception ex)
        {
            // Every answer hides the progress bar first, including answers that lead to no
            // navigation.
            SetProgressBarVisibility(false);

            if (ex == null)
            {
                if (outIntent != null)
                {
                    string mResponseAction = outIntent.getAction();

                    // The reply's action tells three outcomes apart: a SOAP fault, an exception
                    // carrying an error code, or a validity result. Any other action is ignored.
                    if (mResponseAction.Equals(SubscribeServiceManager.RESPONSE_SOAP_FAULT_EXCEPTION))
                    {
                        if (BAppConfig.DEBUG)
                        {
                            Log.d(TAG + ":GotResponse get soap fault");
                        }
                        int currenterrorcount = RetrySettingsManager.getCurErrorCount();
                        // The stored count is compared with the limit before it is raised. Example
                        // with a limit of 3: counts 0, 1 and 2 become 1, 2 and 3, and each shows
                        // the error page; the next fault finds 3 and opens MaxErrors. This page
                        // never resets the count.
                        if (currenterrorcount == CyraRel.MAX_SOAP_RETRIES)
                        {
                            GoToMaxRetryPage();
                        }
                        else
                        {
                            RetrySettingsManager.updateCurErrorCount(++currenterrorcount);
                            HandleInitiateSubSoapFaults(outIntent);
                        }
                    }
                    else if (mResponseAction.Equals(SubscribeServiceManager.RESPONSE_EXCEPTION))
                    {
                        // TryGetValue writes null when the key is missing, so a missing code is
                        // treated as -1.
                        object errorCode = -1;
                        outIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_EXCEPTION_ERROR_CODE, out errorCode);
                        // A code of -1, or any code without a case in HandleResponseException,
                        // shows nothing, and the page stays with the bar hidden.
                        HandleResponseException(errorCode == null ? -1 : (int)errorCode);
                    }
                    else if (mResponseAction.Equals(SubscribeServiceManager.RESPONSE_IS_VALID_SUBSCRIBER))
                    {
                        object result = null;
                        outIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_IS_VALID_SUBSCRIBER_RESULT, out result);
                        // The result is compared as text, ignoring case, with VALIDSUB and
                        // INVALIDSUB. Any other text leads to no action.
                        string mResult = result.ToString();
                        if (mResult.Equals(SubscribeServiceManager.VALIDSUB, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // A SIM swap takes precedence over the migration step: a swapped SIM
                            // resets the swap state and goes to the existing-user first-use page
                            // even when a migration sent the check.
                            if (isSimSwap)
                            {
                                PhonebackupSyncCoreServices.resetSimSwap(_client);
                                GoToExstfirstusePage();
                            }
                            else if (_step == Step.MIGRATION)
                            {
                                // After a migration, the validity check only gates the flow, and
                                // nextCheck then chooses between first use and the normal path.
                                nextCheck();
                            }
                            else
                            {
                                GoToExstfirstusePage();
                            }
                        }
                        else if (mResult.Equals(SubscribeServiceManager.INVALIDSUB, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // An invalid subscriber also clears the SIM swap state and restarts at
                            // the welcome page.
                            PhonebackupSyncCoreServices.resetSimSwap(_client);
                            GoToFirstUseWelcomePage();
                        }
                    }
                }
            }
            else
            {
                // Only WebException is handled. Any other exception type is dropped, with the
                // progress bar already hidden.
                System.Type aExceptionType = ex.GetType();
                if (aExceptionType == typeof(System.Net.WebException))
                {
                    Log.d(TAG + "GotResponse::Exception is of type System.Net.WebException");
                    HandleWebException((System.Net.WebException)ex, outIntent);
                }
            }
        }

        /**
         * Handle exception.
         *
         * @param retCode return code.
         */
        private void HandleResponseException(int retCode)
        {
            // Maps the two listed codes to their message boxes, each shown from a background task.
            // The application ends when MyMessageBox.Show returns MessageBoxResult.None.
            int errorCode = retCode;

            switch (errorCode)
            {
                case 8217:
                    Task.Factory.StartNew(() =>
                    {
                        if ((MessageBoxResult)MyMessageBox.Show(TextResources.WifiErrorTxt, TextResources.WifiErrorTitle, TextResources.WifiErrorButtonOK,
                            null) == MessageBoxResult.None)
                        {
                            // Terminate Application
                            Application.Current.Terminate();
                        }
                    });
                    break;

                case 8218:
                    Task.Factory.StartNew(() =>
                    {
                        if ((MessageBoxResult)MyMessageBox.Show(IXNOTIAAppResources.TextResources.NetworkUnavailable, IXNOTIAAppResources.TextResources.NetworkUnavailableTitle, IXNOTIAAppResources.TextResources.WifiErrorButtonOK, null) == MessageBoxResult.None)
                        {
                            // Terminate Application
                            Application.Current.Terminate();
                        }
                    });
                    break;
            }
        }

        /**
         * Handle web exception.
         *
         * @param wbEx
         */
        private void HandleWebException(WebException wbEx, Intent outIntent)
        {
            // A cancelled request resends the subscription check on the UI dispatcher without
            // raising the retry count. Any other status follows the same counted retry rule as a
            // SOAP fault.
            if (wbEx.Status == WebExceptionStatus.RequestCanceled)
            {
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    SendIsValidSubBroadCast();
                });
            }
            else
            {
                int currenterrorcount = RetrySettingsManager.getCurErrorCount();
                if (currenterrorcount == CyraRel.MAX_SOAP_RETRIES)
                {
                    GoToMaxRetryPage();
                }
                else
                {
                    RetrySettingsManager.updateCurErrorCount(++currenterrorcount);
                    HandleInitiateSubSoapFaults(outIntent);
                }
            }
        }

        /**
         * Responsible method for soap fault handling.
         *
         * @param aOutIntent
         */
        private void HandleInitiateSubSoapFaults(Intent aOutIntent)
        {
            // The fault message is used only when the fault status key holds a non-null value;
            // otherwise the error page gets an empty message. Out parameters are always assigned
            // by the call, so the initial new object() values are discarded.
            string message = "";
            if (aOutIntent != null)
            {
                object faultStatus = new object();
                aOutIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_SOAPFAULT_FAULTSTATUS, out faultStatus);

                if (faultStatus != null)
                {
                    object faultMessage = new object();
                    aOutIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_SOAPFAULT_FAULTMESSAGE, out faultMessage);
                    if (faultMessage != null)
                    {
                        message = faultMessage.ToString();
                    }
                }

            }
            // The error type passed is "-1" whatever the fault status was.
            GoToErrorPage("-1", message);
        }

        private void SendSimSwapBroadCast()
        {
            // engineReady expects the answer to this request as the SIM-ready broadcast handled in
            // onReceiveIntent.
            _client.sendBroadcastToService(new Intent(SyncCoreServices.ACTION_CHECK_SIM_SWAP));
        }

        /// <summary>
        /// Receiver for the three registered actions. Page work runs through the UI dispatcher,
        /// while the SIM fields are set directly on the calling thread so that engineReady's wait
        /// can see them.
        /// </summary>
        public void onReceiveIntent(Intent a_Intent)
        {
            Intent aIntent = a_Intent;

            // Test intent nature
            if (aIntent.getAction().Equals(PhonebackupSyncCoreServices.ACTION_SIM_READY_RESULT))
            {
                // Get the sim swap status
                isSimSwap = (bool)aIntent.getExtra(PhonebackupSyncCoreServices.MESSAGE_SIM_SWAP, false);
                // Set before any dispatch, which lets engineReady's polling loop end early.
                _simSwapStatusReceived = true;

                // A changed SIM clears the service and restarts setup. Otherwise a pending version
                // migration takes over, and nextCheck runs only when there is none.
                if (isSimSwap)// If sim is changed
                {
                    // Clean Service
                    PhonebackupSyncCoreServices.cleanService(_client);

                    // Start the setup wizard
                    Deployment.Current.Dispatcher.BeginInvoke(delegate
                    {
                        makeFirstUse();
                    });
                }
                else
                {
                    //Means app is freshly launched after app upgradation
                    Deployment.Current.Dispatcher.BeginInvoke(delegate
                    {
                        if (checkMigration() == false)
                        {
                            nextCheck();
                        }
                    });
                }
            }
            else if (aIntent.getAction().Equals(PhonebackupSyncCoreServices.ACTION_ENGINE_YET_RETAINED))
            {

                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    // The engine is still held elsewhere, so the page hands over to the
                    // ongoing-sync page. This navigation keeps the back stack.
                    NavigationService.Navigate(new Uri(@"/Sources/Pages/OngoingSyncInformationPage.xaml?", UriKind.Relative));
                });

            }
            else if (aIntent.getAction().Equals(PhonebackupSyncCoreServices.ACTION_ENGINE_RELEASED))
            {
                // Just go on
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    engineReady();
                });
            }
        }

        private void engineReady()
        {
            // Account deletion path: clears the service and the preferences but carries the
            // activateDebugMenu setting across the clear, then deletes the contact store. Only a
            // successful delete removes the secondary tile and ends the app; a failure shows a
            // message and the page stays.
            if (_myApp.deleteAccount)
            {
                PhonebackupSyncCoreServices.cleanService(_client);

                bool debugSettingsEnableStatus = (bool)PhonebackupSyncCoreServices.getPreference(_client, "activateDebugMenu", false);

                PreferenceManager.clear(_context);
                if (debugSettingsEnableStatus)
                {
                    PhonebackupSyncCoreServices.setPreference(_client, "activateDebugMenu", true);
                }
                if (_contactStoreUtils.DeleteStore(_contactStoreUtils.getStore()))
                {
                    ShellTile tile = TileTools.GetSecondaryTile("/Sources/Pages/SplashPage.xaml");
                    TileTools.DeleteTile(tile);

                    Application.Current.Terminate();
                }
                else
                {
                    MessageBox.Show(TextResources.Sync_page_account_not_deleted);
                }
            }
            else
            {
                // Normal path: asks for the SIM status, then polls the flag every 200 ms for up to
                // 2 s, which is about ten checks.
                SendSimSwapBroadCast();
                Stopwatch st = new Stopwatch();
                st.Start();

                // engineReady is dispatched to the UI thread, so this loop blocks it, and the flag
                // can only change through a receiver call made on another thread.
                while (!_simSwapStatusReceived && st.Elapsed < TimeSpan.FromSeconds(2))
                {
                    Thread.Sleep(200);
                }

                // With no answer inside the window, the SIM error box is shown, and the app ends
                // when it returns MessageBoxResult.None. An answer that arrives later can still be
                // handled by onReceiveIntent while the receivers are registered.
                if (!_simSwapStatusReceived)
                {
                    Task.Factory.StartNew(() =>
                        {
                            if ((MessageBoxResult)MyMessageBox.Show(TextResources.SimSwapErrorTxt, TextResources.SimSwapErrorTitle, TextResources.SimSwapErrorButtonOK,
                                null) == MessageBoxResult.None)
                            {
                                // Terminate Application
                                Application.Current.Terminate();
                            }
                        });
                }
            }
        }

        /**
         * This method compares sim number and returns boolean to decide first use or not.
         *
         * @return boolean firstUse
         *
         */
        private bool IsFirstUse()
        {
            // Counts as first use when the firstLaunch preference is true, which it defaults to
            // when never stored, or when the SIM was swapped. Only the first case saves the SIM
            // number.
            bool firstUse = false;

            firstUse = (bool)PhonebackupSyncCoreServices.getPreference(_client, "firstLaunch", true);
            if (firstUse)
            {
                Log.e("SplashPage - IsFirstUse yes");
                // Save sim card number
                PhonebackupSyncCoreServices.saveSimNumber(_client);
                return true;
            }
            else if (isSimSwap)
            {
                Log.e("SplashPage - IsFirstUse: simchanged");
                return true;
            }

            Log.e("SplashPage - IsFirstUse : no ");
            return false;
        }

        private void makeFirstUse()
        {
            // Sets firstLaunch back to true. Within this page, only GoToNextPage sets it to false
            // again.
            PhonebackupSyncCoreServices.setPreference(_client, "firstLaunch", true);
            _myApp.Client.writeScheduleMode((int)ScheduleMode.FETCH);
            IxnotiaVersion ixnotiaVersion = new IxnotiaVersion(_client, _myApp);
            ixnotiaVersion.saveVersion();
            // _step is set before the broadcast because GotResponse reads it when the answer
            // arrives.
            _step = Step.FIRST_USE;
            SendIsValidSubBroadCast();
        }

        private void nextCheck()
        {
            if (IsFirstUse())
            {
                makeFirstUse();
            }
            else
            {
                normalUseCase();
            }
        }

        // Case after Provisioning has been made
        private void normalUseCase()
        {

            // An unprovisioned user gets no navigation from here, so the splash page stays with
            // its progress bar showing.
            if (IsUserProvisioned())
            {
                _contactStoreUtils.CreateStore();
                // The store is created before its revision is read. A changed contact database
                // always goes to the sync page; an unchanged one goes there only when sync on
                // start is enabled, and otherwise to the main menu.
                bool clientDbIsSame = !IsContactDatabaseIsModified();

                if (clientDbIsSame)
                {
                    bool syncOnStart = IxtaDorerancesManager.getLaunchSynconOnstart();

                    if (syncOnStart)
                    {
                        GoToSyncPage();
                    }
                    else
                    {
                        GoToNextPage(false);
                    }
                }
                else
                {
                    GoToSyncPage();
                }
            }
        }

        /**
         * This method returns user provisionned state. 1 mean running user, otherwise 0.
         *
         * @return boolean value
         */
        private bool IsUserProvisioned()
        {
            object isUserProvisioned = PhonebackupSyncCoreServices.getPreference(_client, "TermsAndConditions", 0);

            // Equals compares the boxed preference with a boxed int 1, so only an int value of 1
            // counts. The default of 0, or any other value or type, yields false.
            return isUserProvisioned.Equals(1);
        }

        /*
         * This method compares the contact store revision with the saved one.
         */
        private bool IsContactDatabaseIsModified()
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "SplashPage - IsContactDatabaseIsModified  before");
            }


            // Example: a current revision of 12 against a saved 10 reports a change, which sends
            // normalUseCase to the sync page. Equal numbers report no change.
            ulong contactStoreRevisionNumberChange = _contactStoreUtils.getRevisionNumberChange();

            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "SplashPage - IsContactDatabaseIsModified  after " + contactStoreRevisionNumberChange);
            }
            ulong savedContactStoreVersion = FlagStateManager.getContactStoreRevisionNumber();

            if (contactStoreRevisionNumberChange == savedContactStoreVersion)
            {
                return false;
            }
            return true;
        }

        //Migration Code.
        private bool checkMigration()
        {
            // Returns true when an upgrade is detected; the subscription check is then sent and
            // GotResponse continues the flow, so onReceiveIntent does not call nextCheck too.
            // Returns false when no upgrade applies.
            _migrationFgToBg = new MigrationFgToBg(_client, _myApp);
            if (_migrationFgToBg.isUpgradeVersion())
            {
                _step = Step.MIGRATION;
                // A valid migration runs and sets _needMigration, which later forces the tile
                // offer. An invalid one only sets the tile flag to 1, so the tile is still offered
                // by the GoTo helpers.
                if (_migrationFgToBg.isMigrationValid())
                {
                    _migrationFgToBg.migrate();
                    SendIsValidSubBroadCast();
                    _needMigration = true;
                    return true;           
                }
                else
                {
                    PhonebackupSyncCoreServices.setPreference(_client, "displaymessageboxtile", 1);
                    SendIsValidSubBroadCast();
                    return true;
                }

            }
            return false;
        }

        /*
        * This method check if Create Tile been created within Migration or a new Activation.
        */
        private bool LaunchCreateTile()
        {
            bool retour_tile = false;

            // Returns true only when secondary tiles are switched on and a tile was actually
            // created. The flag defaults to 1 here, so a flag that was never stored still offers
            // the tile.
            if (CyraRel.SHOW_SECONDARYTILE)
            {

                object beta = PhonebackupSyncCoreServices.getPreference(_client, "displaymessageboxtile", 1);
                int beta_tile = (int)beta;


                if (beta_tile == 1 || _needMigration)
                {
                    FlipTileData fliptiledata = new FlipTileData();

                    fliptiledata.Title = TextResources.Tile_Default_Title;

                    fliptiledata.SmallBackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_Default_Small.png", UriKind.Relative);
                    fliptiledata.BackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_Default_Medium.png", UriKind.Relative);
                    fliptiledata.WideBackgroundImage = new Uri("/Assets/Tiles/Tile_Flip_Default_Wide.png", UriKind.Relative);

                    // The flag is cleared before creation, so the tile is offered once each time
                    // the flag is set, even if creation then fails.
                    PhonebackupSyncCoreServices.setPreference(_client, "displaymessageboxtile", 0);

                    retour_tile = TileToolsEx.CreateSecondaryTile(fliptiledata, "/Sources/Pages/SplashPage.xaml");
                }
            }

            return retour_tile;
        }

    }
}
