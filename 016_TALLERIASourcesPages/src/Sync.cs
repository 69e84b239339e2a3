/*
 * Drives a phone page that starts one sync run through the phonebackup client, follows its
 * progress and reports how it ended. On arrival the page does one of three things: it starts a
 * sync chosen by the "initiated" query value (MakeIntent builds the parameters and startSync hands
 * them to a background task), it shows progress if a run is already going, or it shows the result
 * of the last recorded run. Progress and end events reach ReceiveSyncEvent through the app's sync
 * observer. A SyncError value ends the run in treatSyncEnds, which either chains a SAN sync or
 * passes the code to DisplaySyncStatus. DisplaySyncStatus maps each code to a status text, an
 * optional blocking message box and a move to the main menu, and it updates the retry counts on
 * the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media.Animation;
using System.Windows.Automation.Peers;
using Microsoft.Xna.Framework.GamerServices;
using TALLERIA.Sources.Logic;
using com.tortatra.service.sync;
using com.tortatra.service.phonebackupClient;
using com.tortatra.basis;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using IXNOTIAAppResources;
using com.tortatra.app;
using System.Threading.Tasks;
using System.IO.IsolatedStorage;
using com.quavizo.MelvoBex;
using PhoneBackupPrefDatabase;
using MelreVel;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Net.NetworkInformation;

namespace TALLERIA.Sources.Pages
{
    public partial class Sync : PhoneApplicationPage, IIntentReceiver
    {
        /// <summary>
        /// Prefix added to the debug log lines written by this page.
        /// </summary>
        private const string TAG = "SyncPage - ";
        /// <summary>
        /// Public constant. MakeIntent treats this initiated value exactly like FromMenu: it starts
        /// databases 2 and 262144 with synctype 0 and no relaunch at the end.
        /// </summary>
        public const string INITIATED_AUTHENTICATION = "SyncFailed";
        /// <summary>
        /// Index of the last item whose name was shown for database 2. The value -1 means none yet,
        /// so the first SYNC_ADDING_ITEM event always writes the name. State 12 resets it to -1.
        /// </summary>
        long lastItemCurrent = -1;

        /// <summary>
        /// A single delegate instance, wrapping ReceiveSyncEvent, is both registered in
        /// OnNavigatedTo and unregistered in OnNavigatingFrom.
        /// </summary>
        SyncObserverDelegate mSyncEventDelegate;
        private IPhonebackupClient mClient;
        private App myApp;
        private Context mContext;
        /// <summary>
        /// Holds the retry counts. UpdateRetrySettings raises or resets them from each final code.
        /// </summary>
        private RetrySettingsUtil mRetryUtils;
        /// <summary>
        /// True only between MakeIntent("FromRetry") and the next UpdateRetrySettings call, which
        /// passes it to SetRetryTimes and then clears it.
        /// </summary>
        private bool mIsFromRetry;

        /// <summary>
        /// Copied from the RelaunchAtEnd value of sync events. While it is true, SyncCompleted
        /// keeps the page open instead of going to the main menu.
        /// </summary>
        private bool _relaunchAtEnd = false;
        /// <summary>
        /// Set by a FromExstFirstUse start. SyncCompleted consumes it once and opens ReadyForUse
        /// instead of the main menu.
        /// </summary>
        private bool mShowReadyForUse = false;

        // Constructor
        public Sync()
        {
            // The service object is checked first; when it is null, idle detection is left as it
            // was.
            if (PhoneApplicationService.Current != null)
            {
                // With user idle detection disabled, the phone does not lock for inactivity while
                // the page waits on a long sync.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }

            if (BAppConfig.DEBUG)
                Log.d("PHONEBACKUP", TAG + "SyncPage");

            // Must run before SyncStep.Text is set below, since the named controls only exist
            // after it.
            InitializeComponent();

            // Client and context come from the App instance, and every later service call on this
            // page uses this same client.
            myApp = ((App)Application.Current);
            mClient = myApp.Client;
            mContext = myApp.context;

            mRetryUtils = new RetrySettingsUtil();
            mIsFromRetry = false;

            mSyncEventDelegate = new SyncObserverDelegate(ReceiveSyncEvent);
            // Initial step text shown until the first event or result replaces it.
            SyncStep.Text = TextResources.Sync_Intializing;
            // Registers this page for ACTION_SYNC_CANNOT_START so onReceiveIntent is called.
            // OnNavigatingFrom removes the registration.
            mContext.registerIntentReceiver(this, SyncCoreServices.ACTION_SYNC_CANNOT_START);
            // Pushes the sync account URLs before OnNavigatedTo can start any sync.
            SetSyncUrls();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (BAppConfig.DEBUG)
                Log.d("PHONEBACKUP", TAG + "OnNavigatedTo");

            base.OnNavigatedTo(e);

            bool syncing = false;

            App app = (App)Application.Current;
            // Registration happens before the isSyncing check, so events arriving after this point
            // are handled whichever branch runs below.
            app.syncObserver.registerSyncListener(Dispatcher, mSyncEventDelegate);

            // Decides between showing live progress and starting or reporting a run.
            syncing = PhonebackupSyncCoreServices.isSyncing(mClient);

            if (!syncing)
            {
                // Switches to the step-text view with the waiting bar while a new sync starts or
                // the last result is looked up.
                displayProgressionComponents(false);
                String initiatedValue = null;
                //Retrieves the QueryString from the URL
                if (NavigationContext.QueryString.TryGetValue("initiated", out initiatedValue))
                {
                    // A present "initiated" value starts a new sync. An unrecognized value starts
                    // nothing and leaves the waiting view on screen.
                    MakeIntent(initiatedValue);
                    agentUpdateTileDefault();
                }
                else
                {
                    // With no "initiated" value, the page reports the last recorded run. The code
                    // stays 0 when the history call fails or has no SyncHistoryError key, and
                    // DisplaySyncStatus treats 0 as success.
                    int syncReturnCode = 0;
                    // This is -1 when no history dates could be read; that value is still passed
                    // to getSyncHistory.
                    int lastSyncId = getLastSyncId();
                    Intent intent = new Intent(SyncCoreServices.ACTION_GET_SYNC_HISTORY);
                    int syncHistoryReturnCode = PhonebackupSyncCoreServices.getSyncHistory(mClient, intent, lastSyncId);
                    if (syncHistoryReturnCode == 0)
                    {
                        Dictionary<String, Object> results = intent.Parameters;
                        // Takes the first key starting with SyncHistoryError in enumeration order,
                        // then stops.
                        foreach (KeyValuePair<String, Object> pair in results)
                        {
                            String key = pair.Key;

                            if (key.StartsWith("SyncHistoryError"))
                            {
                                // Convert.ToInt32 throws if the stored value is not numeric.
                                syncReturnCode = Convert.ToInt32(pair.Value);
                                break;
                            }
                        }
                    }

                    // The code is both shown on screen and stored through FlagStateManager, the
                    // same pair of steps ReceiveSyncEvent performs for a live end event.
                    DisplaySyncStatus(syncReturnCode);
                    FlagStateManager.updateSyncStatus(syncReturnCode);
                }
            }
            else
            {
                // A run is already going, so only the progress view is shown and incoming events
                // fill it.
                displayProgressionComponents(true);
            }

            // Removed so the start request is consumed and a later look at this query string no
            // longer finds it.
            NavigationContext.QueryString.Remove("initiated");
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            if (BAppConfig.DEBUG)
                Log.d("PHONEBACKUP", TAG + "OnNavigatingFrom");

            base.OnNavigatingFrom(e);

            App app = (App)Application.Current;
            // Undoes both registrations made by OnNavigatedTo and the constructor, so events stop
            // reaching a page that is being left.
            app.syncObserver.unregisterSyncListener(Dispatcher, mSyncEventDelegate);
            mContext.unregisterIntentReceiver(this, SyncCoreServices.ACTION_SYNC_CANNOT_START);
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (BAppConfig.DEBUG)
                Log.d("PHONEBACKUP", TAG + "OnBackKeyPress");

            // stopSync returns at once; its isSyncing check and stop request run on a separate
            // task.
            stopSync();

            // While a sync runs, Back does not leave the page. It only requests a stop, and leaving
            // happens once the end result is handled.
            if (PhonebackupSyncCoreServices.isSyncing(mClient))
                e.Cancel = true;
        }

        private void StopButton_Clicked(object sender, RoutedEventArgs e)
        {
            if (BAppConfig.DEBUG)
                Log.d("PHONEBACKUP", TAG + "StopButton_Clicked");

            // Uses the same stop path as Back, but does not cancel any navigation.
            stopSync();
        }

        private void displaySyncSanMessage()
        {
            // MyMessageBox.Show only returns with the user's choice, so the prompt runs on a task
            // to keep the UI thread free. Button1 starts a FromSAN sync. Button2 and None both
            // reset the background agent source to 0, reset the tile and go to the main menu.
            // Navigation is posted to the UI dispatcher because NavigationService cannot be used
            // from the task thread.
            Task.Factory.StartNew(() =>
            {

                MyMessageBoxResult Result = MyMessageBox.Show(TextResources.Sync_page_prompt_text, TextResources.Sync_page_prompt_caption, TextResources.Sync_page_prompt_launch, TextResources.Sync_page_prompt_cancel);

                switch (Result)
                {
                    case MyMessageBoxResult.Button1:
                        MakeIntent("FromSAN");
                        break;
                    case MyMessageBoxResult.Button2:
                        FlagStateManager.updateSyncBackgroundAgentSource(0);//Last synchro not from a backgroundAgent
                        agentUpdateTileDefault();
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });
                        break;
                    case MyMessageBoxResult.None:
                        FlagStateManager.updateSyncBackgroundAgentSource(0);//Last synchro not from a backgroundAgent
                        agentUpdateTileDefault();
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });
                        break;
                    // Any other result does nothing and leaves the page as it is.
                    default:
                        return;
                }
            });
        }

        /// <summary>
        /// Shows how a run ended for code a_SyncError and decides where the page goes next. It
        /// first hides the waiting bar and the button panel and updates the retry counts. Codes 0
        /// and 8214 are treated as success. Most other listed codes set a status text, show a popup
        /// off the UI thread and go to the main menu once the popup closes. Codes without their own
        /// case fall into default, which writes the number into the status text.
        /// </summary>
        private void DisplaySyncStatus(int a_SyncError)
        {
            ProgressBarWait.Visibility = Visibility.Collapsed;
            butonPanel.Visibility = Visibility.Collapsed;

            // Must run for every code, because it also clears mIsFromRetry before the next run.
            UpdateRetrySettings(a_SyncError);

            switch (a_SyncError)
            {
                // Success pair. 8214 also resets the retry counts in UpdateRetrySettings, just as
                // 0 does.
                case 0:
                case 8214:
                    SyncStep.Text = TextResources.Sync_page_status_succed;
                    // SyncCompleted chooses between ReadyForUse, the main menu, or staying on the
                    // page when a relaunch is expected.
                    SyncCompleted();
                    break;
                // 8239 and 8197 end the same way as success, but each with its own status text.
                case 8239:
                    SyncStep.Text = TextResources.Sync_page_status_stopped_no_change;
                    SyncCompleted();
                    break;
                case 8197:
                    SyncStep.Text = TextResources.Sync_page_status_stopped;
                    SyncCompleted();
                    break;
                case 8227:
                    SyncStep.Text = TextResources.Sync_page_status_low_battery;
                    // Pattern used by most cases below. The shared popup text is used unless it is
                    // an empty string, in which case the case's own text replaces it. A null
                    // shared text is passed on unchanged.
                    string messageLow = TextResources.Popup_general_errors_text;
                    if (messageLow != null && messageLow.Length == 0)
                    {
                        messageLow = TextResources.Sync_page_popup_low_battery;
                    }
                    // The popup waits for the user, so it runs on a task. Once it closes,
                    // navigation is posted back to the UI thread through
                    // Deployment.Current.Dispatcher.
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageLow, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8238:
                    SyncStep.Text = TextResources.Sync_page_status_daily_nb_reached;
                    // Connection-type codes such as this one use the Popup_connection_errors
                    // title, text and button instead of the general ones.
                    string messageDaily = TextResources.Popup_connection_errors_text;
                    if (messageDaily != null && messageDaily.Length == 0)
                    {
                        messageDaily = TextResources.Sync_page_status_daily_nb_reached;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageDaily, TextResources.Popup_connection_errors_title, TextResources.Popup_connection_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                // The only code whose popup result is checked. The page moves to the main menu
                // only if the box returns Button1; otherwise it stays on this status.
                case 8217:
                    {
                        SyncStep.Text = TextResources.Sync_page_status_network_wifi;
                        Task.Factory.StartNew(() =>
                        {
                            if (MyMessageBox.Show(TextResources.WifiErrorTxt, TextResources.WifiErrorTitle, TextResources.WifiErrorButtonOK, null) == MyMessageBoxResult.Button1)
                            {
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    goToMainPage();
                                });
                            }
                        });
                        break;
                    }
                case 8216:
                    SyncStep.Text = TextResources.Sync_page_status_network_roaming;
                    string messageRoaming = TextResources.Popup_connection_errors_text;
                    if (messageRoaming != null && messageRoaming.Length == 0)
                    {
                        messageRoaming = TextResources.Sync_page_status_network_roaming;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageRoaming, TextResources.Popup_connection_errors_title, TextResources.Popup_connection_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8221:
                    SyncStep.Text = TextResources.Sync_page_status_sim_swap_forbidden;
                    string messageSimSwap = TextResources.Popup_general_errors_text;
                    if (messageSimSwap != null && messageSimSwap.Length == 0)
                    {
                        messageSimSwap = TextResources.Sync_page_status_sim_swap_forbidden;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageSimSwap, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                // 8225 and 8206 navigate at once, with no popup, on the calling thread. The status
                // text is set, but the page is left immediately.
                case 8225:
                    SyncStep.Text = TextResources.Sync_page_status_partial_sync;
                    goToMainPage();
                    break;
                case 8229:
                    SyncStep.Text = TextResources.Sync_page_status_token_expired;
                    string messageTokenExpired = TextResources.Popup_general_errors_text;
                    if (messageTokenExpired != null && messageTokenExpired.Length == 0)
                    {
                        messageTokenExpired = TextResources.Sync_page_status_token_expired;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageTokenExpired, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                // 8209 sets no text and shows no popup. It only switches autosync off (when the
                // schedule mode is 6) and posts navigation to the main menu.
                case 8209:
                    deactivateAutosync();
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        goToMainPage();
                    });
                    break;
                case 8210:
                    // 8210 switches autosync off first, then shows its popup like the other codes.
                    deactivateAutosync();
                    SyncStep.Text = TextResources.Sync_page_status_unknown_device;
                    string messageUnknownDevice = TextResources.Popup_general_errors_text;
                    if (messageUnknownDevice != null && messageUnknownDevice.Length == 0)
                    {
                        messageUnknownDevice = TextResources.Sync_page_status_unknown_device;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageUnknownDevice, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8215:
                    SyncStep.Text = TextResources.Sync_page_status_new_critical_version;
                    string messageCriticalVersion = TextResources.Popup_general_errors_text;
                    if (messageCriticalVersion != null && messageCriticalVersion.Length == 0)
                    {
                        messageCriticalVersion = TextResources.Sync_page_status_new_critical_version;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageCriticalVersion, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8194:
                    SyncStep.Text = TextResources.Sync_page_status_internal;
                    string messageInternal = TextResources.Popup_general_errors_text;
                    if (messageInternal != null && messageInternal.Length == 0)
                    {
                        messageInternal = TextResources.Sync_page_status_internal;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageInternal, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8195:
                    SyncStep.Text = TextResources.Sync_page_status_not_enough_memory;
                    string messageMemory = TextResources.Popup_general_errors_text;
                    if (messageMemory != null && messageMemory.Length == 0)
                    {
                        messageMemory = TextResources.Sync_page_status_not_enough_memory;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageMemory, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                // 8196 and 8218 share one message. 8218 also raises the retry count in
                // UpdateRetrySettings.
                case 8196:
                case 8218:
                    SyncStep.Text = TextResources.Sync_page_status_communication;
                    string messageComm = TextResources.Popup_connection_errors_text;
                    if (messageComm != null && messageComm.Length == 0)
                    {
                        messageComm = TextResources.Sync_page_status_communication;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageComm, TextResources.Popup_connection_errors_title, TextResources.Popup_connection_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8198:
                    SyncStep.Text = TextResources.Sync_page_status_information_missing;
                    string messageInfo = TextResources.Popup_general_errors_text;
                    if (messageInfo != null && messageInfo.Length == 0)
                    {
                        messageInfo = TextResources.Sync_page_status_information_missing;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageInfo, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8199:
                    SyncStep.Text = TextResources.Sync_page_status_bad_request;
                    string messageReq = TextResources.Popup_general_errors_text;
                    if (messageReq != null && messageReq.Length == 0)
                    {
                        messageReq = TextResources.Sync_page_status_bad_request;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageReq, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8200:
                    SyncStep.Text = TextResources.Sync_page_status_command_failed;
                    string messageCommand = TextResources.Popup_general_errors_text;
                    if (messageCommand != null && messageCommand.Length == 0)
                    {
                        messageCommand = TextResources.Sync_page_status_command_failed;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageCommand, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8201:
                    SyncStep.Text = TextResources.Sync_page_status_database_not_found;
                    string messageNotFound = TextResources.Popup_general_errors_text;
                    if (messageNotFound != null && messageNotFound.Length == 0)
                    {
                        messageNotFound = TextResources.Sync_page_status_database_not_found;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageNotFound, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                // 8202 and 8203 keep the page open when ENABLE_SETTING_OPTION_MENU is on, without
                // setting any status text. Otherwise they go straight to the main menu.
                case 8202:
                    if (AppConfig.ENABLE_SETTING_OPTION_MENU)
                        break;
                    goToMainPage();
                    break;
                case 8203:
                    if (AppConfig.ENABLE_SETTING_OPTION_MENU)
                        break;
                    goToMainPage();
                    break;
                case 8204:
                    SyncStep.Text = TextResources.Sync_page_status_url_missing;
                    string messageNoUrl = TextResources.Popup_connection_errors_text;
                    if (messageNoUrl != null && messageNoUrl.Length == 0)
                    {
                        messageNoUrl = TextResources.Sync_page_status_url_missing;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageNoUrl, TextResources.Popup_connection_errors_title, TextResources.Popup_connection_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8205:
                    SyncStep.Text = TextResources.Sync_page_status_bad_url;
                    string messageBadUrl = TextResources.Popup_connection_errors_text;
                    if (messageBadUrl != null && messageBadUrl.Length == 0)
                    {
                        messageBadUrl = TextResources.Sync_page_status_bad_url;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageBadUrl, TextResources.Popup_connection_errors_title, TextResources.Popup_connection_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8206:
                    SyncStep.Text = TextResources.Sync_page_status_forbidden;
                    goToMainPage();
                    break;
                case 8207:
                    SyncStep.Text = TextResources.Sync_page_status_no_revision_date;
                    string messageNoRev = TextResources.Popup_general_errors_text;
                    if (messageNoRev != null && messageNoRev.Length == 0)
                    {
                        messageNoRev = TextResources.Sync_page_status_no_revision_date;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageNoRev, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8208:
                    SyncStep.Text = TextResources.Sync_page_status_user_deactivated;
                    string messageDeactivated = TextResources.Popup_connection_errors_text;
                    if (messageDeactivated != null && messageDeactivated.Length == 0)
                    {
                        messageDeactivated = TextResources.Sync_page_status_user_deactivated;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageDeactivated, TextResources.Popup_connection_errors_title, TextResources.Popup_connection_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                // 8211 only sets its text; no popup is shown and the page stays open.
                case 8211:
                    SyncStep.Text = TextResources.Sync_page_status_no_response;
                    break;
                case 8212:
                    SyncStep.Text = TextResources.Sync_page_status_database_client_full;
                    string messageFull = TextResources.Popup_connection_errors_text;
                    if (messageFull != null && messageFull.Length == 0)
                    {
                        messageFull = TextResources.Sync_page_status_database_client_full;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageFull, TextResources.Popup_connection_errors_title, TextResources.Popup_connection_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8213:
                    SyncStep.Text = TextResources.Sync_page_status_server;
                    string messageServer = TextResources.Popup_connection_errors_text;
                    if (messageServer != null && messageServer.Length == 0)
                    {
                        messageServer = TextResources.Sync_page_status_server;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageServer, TextResources.Popup_connection_errors_title, TextResources.Popup_connection_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8219:
                    SyncStep.Text = TextResources.Sync_page_status_sync_already_started;
                    string messageStarted = TextResources.Popup_general_errors_text;
                    if (messageStarted != null && messageStarted.Length == 0)
                    {
                        messageStarted = TextResources.Sync_page_status_sync_already_started;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageStarted, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8220:
                    SyncStep.Text = TextResources.Sync_page_status_roaming_not_allowed;
                    string messageRoamingNot = TextResources.Popup_general_errors_text;
                    if (messageRoamingNot != null && messageRoamingNot.Length == 0)
                    {
                        messageRoamingNot = TextResources.Sync_page_status_roaming_not_allowed;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageRoamingNot, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8222:
                    SyncStep.Text = TextResources.Sync_page_status_skipped_files;
                    string messageSkipped = TextResources.Popup_general_errors_text;
                    if (messageSkipped != null && messageSkipped.Length == 0)
                    {
                        messageSkipped = TextResources.Sync_page_status_skipped_files;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageSkipped, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8223:
                    SyncStep.Text = TextResources.Sync_page_status_not_allowed;
                    string messageNotAllowed = TextResources.Popup_general_errors_text;
                    if (messageNotAllowed != null && messageNotAllowed.Length == 0)
                    {
                        messageNotAllowed = TextResources.Sync_page_status_not_allowed;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageNotAllowed, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8224:
                    SyncStep.Text = TextResources.Sync_page_status_database_server_full;
                    string messageServerFull = TextResources.Popup_general_errors_text;
                    if (messageServerFull != null && messageServerFull.Length == 0)
                    {
                        messageServerFull = TextResources.Sync_page_status_database_server_full;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageServerFull, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8226:
                    SyncStep.Text = TextResources.Sync_page_status_service_unavailable;
                    string messageService = TextResources.Popup_general_errors_text;
                    if (messageService != null && messageService.Length == 0)
                    {
                        messageService = TextResources.Sync_page_status_service_unavailable;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageService, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8228:
                    SyncStep.Text = TextResources.Sync_page_status_not_initialized;
                    string messageInit = TextResources.Popup_general_errors_text;
                    if (messageInit != null && messageInit.Length == 0)
                    {
                        messageInit = TextResources.Sync_page_status_not_initialized;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageInit, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8230:
                    SyncStep.Text = TextResources.Sync_page_status_wifi_auth_requested;
                    string messageAuthRequested = TextResources.Popup_connection_errors_text;
                    if (messageAuthRequested != null && messageAuthRequested.Length == 0)
                    {
                        messageAuthRequested = TextResources.Sync_page_status_wifi_auth_requested;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageAuthRequested, TextResources.Popup_connection_errors_title, TextResources.Popup_connection_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8231:
                    SyncStep.Text = TextResources.Sync_page_status_gateway_timeout;
                    string messageGateway = TextResources.Popup_connection_errors_text;
                    if (messageGateway != null && messageGateway.Length == 0)
                    {
                        messageGateway = TextResources.Sync_page_status_gateway_timeout;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageGateway, TextResources.Popup_connection_errors_title, TextResources.Popup_connection_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8232:
                    SyncStep.Text = TextResources.Sync_page_status_cookie_expired;
                    string messageCookie = TextResources.Popup_general_errors_text;
                    if (messageCookie != null && messageCookie.Length == 0)
                    {
                        messageCookie = TextResources.Sync_page_status_cookie_expired;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageCookie, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });
                    });
                    break;
                case 8233:
                    SyncStep.Text = TextResources.Sync_page_status_http_communication;
                    // 8233 uses NetErrorTxt as its shared text, with the connection popup title.
                    // Like 8218, it raises the retry count.
                    string messageHttp = TextResources.NetErrorTxt;
                    if (messageHttp != null && messageHttp.Length == 0)
                    {
                        messageHttp = TextResources.Sync_page_status_http_communication;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageHttp, TextResources.Popup_connection_errors_title, TextResources.Popup_connection_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8234:
                    SyncStep.Text = TextResources.Sync_page_status_ssl_peer_unverified;
                    string messageSSL = TextResources.Popup_general_errors_text;
                    if (messageSSL != null && messageSSL.Length == 0)
                    {
                        messageSSL = TextResources.Sync_page_status_ssl_peer_unverified;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageSSL, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                case 8235:
                    SyncStep.Text = TextResources.Sync_page_status_precondition_failed;
                    string messagePrecondition = TextResources.Popup_general_errors_text;
                    if (messagePrecondition != null && messagePrecondition.Length == 0)
                    {
                        messagePrecondition = TextResources.Sync_page_status_precondition_failed;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messagePrecondition, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
                // Unlisted codes write the number into Sync_page_status_fails_with_error through
                // String.Format. For example, 9001 is formatted into that text.
                default:
                    SyncStep.Text = String.Format(TextResources.Sync_page_status_fails_with_error, a_SyncError);
                    string messageError = TextResources.Popup_general_errors_text;
                    if (messageError != null && messageError.Length == 0)
                    {
                        messageError = TextResources.Sync_page_status_fails_with_error;
                    }
                    Task.Factory.StartNew(() =>
                    {
                        MyMessageBox.Show(messageError, TextResources.Popup_general_errors_title, TextResources.Popup_general_errors_ok, null);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            goToMainPage();
                        });

                    });
                    break;
            }
        }

        /// <summary>
        /// True gives the progress view (bar, count text and item name) and hides the step text and
        /// waiting bar. False swaps each group to the opposite visibility.
        /// </summary>
        private void displayProgressionComponents(bool a_display)
        {
            if (a_display == true)
            {
                SyncProgressBar.Visibility = Visibility.Visible;
                SyncProgressText.Visibility = Visibility.Visible;
                ContactName.Visibility = Visibility.Visible;
                SyncStep.Visibility = Visibility.Collapsed;
                ProgressBarWait.Visibility = Visibility.Collapsed;
            }
            else
            {
                SyncProgressBar.Visibility = Visibility.Collapsed;
                SyncProgressText.Visibility = Visibility.Collapsed;
                ContactName.Visibility = Visibility.Collapsed;
                SyncStep.Visibility = Visibility.Visible;
                ProgressBarWait.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Shown for the connecting and authenticating states and hidden again by
        /// DisplaySyncStatus.
        /// </summary>
        private void SetCancelBtnVisibility(bool aValue)
        {
            if (aValue == true)
            {
                butonPanel.Visibility = Visibility.Visible;
            }
            else
            {
                butonPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Navigation must run on the UI thread, which is why code running on tasks posts calls to
        /// this method through a dispatcher.
        /// </summary>
        private void goToMainPage()
        {
            this.NavigationService.Navigate(new Uri("/Sources/Pages/MainMenu.xaml", UriKind.Relative));
            this.NavigationService.RemoveBackEntry();
        }

        //Start the transaction
        private void startSync(SyncIntent a_i)
        {
            //Ajout de save time
            IxtaDorerancesManager.updateLastSyncDate(System.DateTime.Now);
            // LaunchSyncOnStart is set to false here, once a start is actually made.
            IxtaDorerancesManager.updateLaunchSyncOnStart(false);
            // Restores schedule mode 6 if deactivateAutosync had switched it to 1 after an earlier
            // 8209 or 8210 result.
            activateAutosync();

            //Reset cpt in case of suspend BA
            com.tortatra.service.phonebackupClient.PhonebackupSyncCoreServices.setPreference(mClient, "cptsuspendba", Convert.ToString(0));

            if (BAppConfig.DEBUG)
                Log.d("PHONEBACKUP", TAG + "startSync");

            //Treating the force slow sync preference here
            if (AppConfig.ENABLE_SETTING_OPTION_MENU)
            {
                // Only when the option menu is enabled: a forceslowsync preference of 1 clears the
                // client mapping before the start, the same step the ForSlowSync source performs.
                Object forceslowsynch = PhonebackupSyncCoreServices.getPreference(mClient, "forceslowsync", (Object)0);
                if (Convert.ToInt32(forceslowsynch) == 1)
                    PhonebackupSyncCoreServices.cleanMapping(mClient);
            }

            //Early stop of the thread prompting San not to interfere
            myApp.stopThreadPromptSan();

            // The service start runs on a task so this method, and the UI thread, return at once.
            // Progress then arrives through ReceiveSyncEvent.
            Task.Factory.StartNew(() =>
                {
                    PhonebackupSyncCoreServices.startSync(mClient, a_i);
                });
        }

        /// <summary>
        /// Asks for a stop only if a run is active, setting the suspend flag to 1 first. The
        /// isSyncing check happens on the task, not at call time.
        /// </summary>
        private void stopSync()
        {
            Task.Factory.StartNew(() =>
                {
                    if (PhonebackupSyncCoreServices.isSyncing(mClient))
                    {
                        FlagStateManager.updateSyncSuspendState(1);
                        if (BAppConfig.DEBUG)
                            Log.d("SyncPage - Set suspending flag");
                        PhonebackupSyncCoreServices.stopSync(mClient, false);
                    }
                });
        }

        private void treatSyncEnds(int a_SyncError)
        {
            // Handles the end event of a run, after clearing the bar and count text. Depending on
            // AppConfig.TREAT_SAN_AFTER_MANUAL_SYNC, the status display may be replaced by a SAN
            // sync.
            SyncProgressBar.Value = 0;
            SyncProgressText.Text = "";
            int _bagent = 0;    //do we try to let the background agent do its job ?
            int _bsource = 0;
            bool confirmationSAN = false;
            //Treat the SyncAtNight after a manual sync
            switch (AppConfig.TREAT_SAN_AFTER_MANUAL_SYNC)
            {
                // Mode 2 reads the two background-agent flags. Mode 3 reads them and also asks
                // before starting. Any other mode leaves both at 0, so the status is always
                // displayed.
                case 2:
                    _bagent = FlagStateManager.getStartSyncBackgroundAgent();
                    _bsource = FlagStateManager.getSyncBackgroundAgentSource();
                    break;
                case 3:
                    confirmationSAN = true;
                    _bagent = FlagStateManager.getStartSyncBackgroundAgent();
                    _bsource = FlagStateManager.getSyncBackgroundAgentSource();
                    break;
                default:
                    break;
            }

            // Example: in mode 2 with agent flag 1 and source 2, a FromSAN sync starts at once and
            // the ended run's code is not shown. With source 0, the code goes to
            // DisplaySyncStatus.
            if ((_bagent == 1) && (_bsource == 2)) //SAN triggered while launching an application
            {
                if (confirmationSAN)
                    displaySyncSanMessage();
                else
                {
                    MakeIntent("FromSAN");
                }
            }
            else //Normal sync - Either from the user or the background agent
            {
                DisplaySyncStatus(a_SyncError);
            }
            // Called on both paths. startSync stops this same thread whenever a run begins.
            myApp.startThreadPromptSan();
        }

        private void ReceiveSyncEvent(ObserverMessage theEvent)
        {
            // Observer callback for each sync event; its data dictionary carries optional keys
            // read with TryGetValue. A SyncError key marks the end of a run and wins over any
            // SyncState in the same event; otherwise SyncState selects how the progress controls
            // change. Values are cast directly, so each key must hold exactly the boxed type used
            // here (bool, int, Int64, long or string). The method sets control properties
            // directly, and the listener was registered together with this page's Dispatcher.
            if (BAppConfig.DEBUG)
                Log.d("PHONEBACKUP", TAG + "ReceiveSyncEvent");

            Object val = null;
            if (theEvent.data.TryGetValue("SyncStatus", out val))
            {
                bool s = (bool)val;
            }

            // Each event carrying RelaunchAtEnd overwrites the flag, and events without it keep
            // the previous value. The flag is read later by SyncCompleted.
            if (theEvent.data.TryGetValue("RelaunchAtEnd", out val))
            {
                _relaunchAtEnd = (bool)val;
            }

            int syncError = 0;
            bool treatEnds = false;
            if (theEvent.data.TryGetValue("SyncError", out val))
            {
                syncError = (int)val;
                // The end code is stored before it is shown, just like the history result in
                // OnNavigatedTo.
                FlagStateManager.updateSyncStatus(syncError);
                treatEnds = true;
            }

            int syncState = -1;

            // Progress keys are read only for non-final events. Missing keys fall back to the
            // defaults set below.
            if ((!treatEnds) && theEvent.data.TryGetValue("SyncState", out val))
            {
                syncState = (int)val;
                int dbId = -1;
                if (theEvent.data.TryGetValue("DatabaseId", out val))
                {
                    dbId = (int)val;
                }

                Int64 totalSize = 0;
                if (theEvent.data.TryGetValue("SizeTotal", out val))
                {
                    totalSize = (Int64)val;
                }

                Int64 sizeCurrent = 0;
                if (theEvent.data.TryGetValue("SizeCurrent", out val))
                {
                    sizeCurrent = (Int64)val;
                }

                int contactCount = 0;
                if (theEvent.data.TryGetValue("ItemsCount", out val))
                {
                    contactCount = (int)val;
                }

                long itemCurrent = 0;
                if (theEvent.data.TryGetValue("ItemCurrent", out val))
                {
                    itemCurrent = (long)val;
                }

                string itemName = "";
                if (theEvent.data.TryGetValue("ItemName", out val))
                {
                    itemName = (string)val;
                }

                string syncStep = "";
                if (theEvent.data.TryGetValue("SyncStep", out val))
                {
                    syncStep = (string)val;
                }

                if (BAppConfig.DEBUG)
                    Log.d("DelegateMethod : mnSyncState=" + syncState + " ; mnDbId=" + dbId + " ; mContactCount=" + contactCount + " ; mTotalSize=" + totalSize + " ; itemName=" + itemName + " ; mSizeCurrent=" + sizeCurrent + " ; mItemCurrent=" + itemCurrent);

                // Maximum is reset from ItemsCount on every progress event, even for states that
                // do not touch Value. An event without ItemsCount sets it to 0.
                SyncProgressBar.Maximum = contactCount;
                switch (syncState)
                {
                    case 0:
                        SyncStep.Text = TextResources.Sync_Intializing;
                        break;
                    case 1://	SYNC_CONNECTING			int = 1
                        SyncStep.Text = TextResources.Sync_Connecting;
                        // The button panel appears only once the run reaches the connecting or
                        // authenticating state.
                        SetCancelBtnVisibility(true);
                        break;
                    case 2://SYNC_AUTHENTICATING		int = 2
                        SyncStep.Text = TextResources.Sync_Authenticating;
                        SetCancelBtnVisibility(true);
                        break;
                    case 3://		SYNC_SENDING			int = 3
                        SyncStep.Text = TextResources.Sync_Sending;
                        break;
                    case 4://	SYNC_ADDING_ITEM		int = 4
                        displayProgressionComponents(true);
                        // For database 2, the item name changes only when ItemCurrent changes, so
                        // repeated events for one item do not rewrite it. Database 262144 shows a
                        // fixed label instead of a name.
                        switch (dbId)
                        {
                            case 2:
                                {
                                    if (lastItemCurrent != itemCurrent)
                                    {
                                        ContactName.Text = itemName;
                                    }

                                    lastItemCurrent = itemCurrent;

                                    break;
                                }
                            case 262144:
                                ContactName.Text = TextResources.Sync_Db_Setting_Name;
                                break;
                            default:
                                break;
                        }
                        // Example: ItemCurrent 12 with ItemsCount 40 puts the bar at 12 of a
                        // maximum of 40 and sets the text to "12", then Sync_Of, then "40".
                        SyncProgressBar.Value = itemCurrent;
                        SyncProgressText.Text = itemCurrent + TextResources.Sync_Of + contactCount;
                        break;
                    case 5://		SYNC_ADD_ITEM			int = 5
                        displayProgressionComponents(true);
                        // State 5 always writes the name first; the switch below only replaces it
                        // for database 262144.
                        ContactName.Text = itemName;
                        switch (dbId)
                        {
                            case 2:
                                ContactName.Text = itemName;
                                break;
                            case 262144:
                                ContactName.Text = TextResources.Sync_Db_Setting_Name;
                                break;
                            default:
                                break;
                        }
                        SyncProgressBar.Value = itemCurrent;
                        SyncProgressText.Text = itemCurrent + TextResources.Sync_Of + contactCount;
                        break;
                    case 6://	SYNC_SUSPENDING			int = 6
                        SyncStep.Text = TextResources.Sync_Suspending;
                        // The suspending, suspended and finalizing states clear the counter and
                        // return to the step-text view.
                        SyncProgressBar.Value = 0;
                        SyncProgressText.Text = "";
                        displayProgressionComponents(false);
                        break;
                    case 7://	SYNC_SUSPENDED			int = 7
                        SyncStep.Text = TextResources.Sync_Suspended;
                        SyncProgressBar.Value = 0;
                        SyncProgressText.Text = "";
                        displayProgressionComponents(false);
                        break;
                    case 8://	SYNC_TERMINATED			int = 8
                        SyncStep.Text = TextResources.Sync_Terminated;
                        displayProgressionComponents(false);
                        break;
                    case 9://	SYNC_UPDATING_ITEM		int = 9
                        break;
                    case 10://	SYNC_UPDATE_ITEM		int = 10
                        break;
                    case 11://	SYNC_DELETING_ITEM		int = 11
                        break;
                    case 12://	SYNC_DELETE_ITEM		int = 12
                        // Resetting to -1 makes the next item's name appear even if its index
                        // equals the last one shown.
                        lastItemCurrent = -1;
                        SyncProgressBar.Value = 0;
                        ContactName.Text = "";
                        SyncProgressText.Text = "";
                        displayProgressionComponents(true);
                        break;
                    case 13://	SYNC_START_ITEM			int = 13
                        displayProgressionComponents(true);
                        break;
                    case 14://	SYNC_FINALIZING			int = 14
                        SyncStep.Text = TextResources.Sync_Finalizing;
                        SyncProgressBar.Value = 0;
                        SyncProgressText.Text = "";
                        displayProgressionComponents(false);
                        break;
                    case 15://	SYNC_START_ALL_TYPES_ITEM	int = 15
                        break;
                    case 16://		SYNC_SYNCING			int = 16
                        SyncStep.Text = TextResources.Sync_Syncing;
                        break;
                    case 17://	SYNC_END_SYNC			int = 17
                        SyncStep.Text = TextResources.Sync_Endsync;
                        displayProgressionComponents(false);
                        break;
                    case 18://	SYNC_CHECKING_DIFFERENCES	int = 18
                        SyncStep.Text = TextResources.Sync_CheckingDifferences;
                        break;
                    case 19://		SYNC_END_ITEM			int = 19
                        break;
                    case 20://	SYNC_END_ALL_TYPES_ITEM	int = 20
                        break;
                    case 21://SYNC_START_EXTENDED_TRANSACTION	int = 21
                        break;
                    case 22://SYNC_END_EXTENDED_TRANSACTION	int = 22
                        break;
                    case 23://SYNC_TOKEN_EXPIRE_SOON		int = 23
                        SyncStep.Text = TextResources.Sync_token_expires_soon;	// "Sync token expires soon"
                        break;
                    case 24://	SYNC_RELAUNCH_IN_PROGRESS	int = 24
                        break;
                    case 100://	SYNC_GET_RESTORE_POINT_LIST	int = 100
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // An end event lands here because the state branch above is skipped whenever
                // treatEnds is set.
                if (treatEnds)
                {
                    treatSyncEnds(syncError);
                }
            }
        }

        /// <summary>
        /// Get the id of the last syncHistory
        /// </summary>
        /// <returns>Id of the last sync</returns>
        private int getLastSyncId()
        {
            // Walks the history-date results. Each SyncHistoryId key sets the pending id, and each
            // SyncHistoryDate key (a tick count) is compared with the latest date so far, taking
            // the pending id when it is later. Pairing therefore depends on an id key being
            // enumerated before its date key. Example: id 3 then date 100 ticks, then id 5 then
            // date 250 ticks, returns 5. Returns -1 if the call fails or no date is later than
            // DateTime.MinValue.
            DateTime latestDate = DateTime.MinValue;
            int latestSyncId = -1;
            int tmpSyncId = -1;

            Intent intent = new Intent(SyncCoreServices.ACTION_GET_SYNC_HISTORY_DATES);
            int syncHistoryDatesReturnCode = PhonebackupSyncCoreServices.getSyncHistoryDates(mClient, intent);
            if (syncHistoryDatesReturnCode == 0)
            {
                Dictionary<String, Object> results = intent.Parameters;
                foreach (KeyValuePair<String, Object> pair in results)
                {
                    String key = pair.Key;
                    if (key.StartsWith("SyncHistoryId"))
                    {
                        tmpSyncId = Convert.ToInt32(pair.Value);
                    }

                    if (key.StartsWith("SyncHistoryDate"))
                    {
                        // The DateTime constructor throws for tick counts outside the DateTime
                        // range.
                        DateTime tmpDate = new DateTime(Convert.ToInt64(pair.Value));
                        if (tmpDate.Ticks > latestDate.Ticks)
                        {
                            latestDate = tmpDate;
                            latestSyncId = tmpSyncId;
                        }
                    }
                }
            }

            return latestSyncId;
        }

        private void agentUpdateTileDefault()
        {
            // Called after starting a query-initiated sync and when the SAN prompt is declined.
            MelreVel.MelreVel Ag = new MelreVel.MelreVel();
            Ag.UpdateNotification(4100);
        }

        private void SyncCompleted()
        {
            // Reached from the success-like codes 0, 8214, 8239 and 8197. ReadyForUse wins once.
            // Otherwise the page stays open only when the last event asked for a relaunch at end,
            // and keeps receiving that run's events.
            if (mShowReadyForUse)
            {
                mShowReadyForUse = false;
                Dispatcher.BeginInvoke(() =>
                {
                    this.NavigationService.Navigate(new Uri("/Sources/Pages/ReadyForUse.xaml", UriKind.Relative));
                });
            }
            else
            {
                if (!_relaunchAtEnd)
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        goToMainPage();
                    });
                }
            }
        }

        private void UpdateRetrySettings(int a_ReturnCode)
        {
            // Only 8218 and 8233 raise the retry counts, passing whether this run began as
            // FromRetry. Codes 0 and 8214 reset them, and all other codes leave them unchanged.
            switch (a_ReturnCode)
            {
                case 8218:
                case 8233:
                    mRetryUtils.SetRetryTimes(mIsFromRetry);
                    break;
                case 0:
                case 8214:
                    mRetryUtils.ResetRetryTimes(true);
                    break;
            }
            // Cleared on every call, so the FromRetry mark applies to one result only.
            mIsFromRetry = false;
        }

        private void ResetRetryTimes()
        {
            mRetryUtils.ResetRetryTimes(true);
        }

        private void MakeIntent(string a_initiatedValue)
        {
            int[] databases;
            // Builds the start intent shared by every source: synccmd 1, resume on, retrysync off,
            // stopifnochange off and main type sync. Each initiated value below then picks the
            // databases, the synctype and whether the run may restart at end, and calls startSync.
            // A value with no case builds the intent but starts nothing.
            SyncIntent intent = SyncCoreServices.createStartSyncIntent();
            intent.setSyncParameter("synccmd", 1);
            intent.setSyncParameter("resume", true);                               //field resume
            intent.setSyncParameter("retrysync", false);
            intent.setSyncParameter("stopifnochange", false);						// field "stopifnochange=false"
            intent.setSyncParameter("syncmaintype", "sync");	// field "syncmaintype=sync"
            //Reset flags

            if (a_initiatedValue.Equals("FromRetry"))
            {
                mIsFromRetry = true;
            }
            else
            {
                // The reset also runs for values that end up starting nothing.
                ResetRetryTimes();
                mIsFromRetry = false;
            }

            switch (a_initiatedValue)
            {
                case "FromReminder":
                    databases = new int[] { 2, 262144 };
                    intent.setSyncParameter("databases", databases);
                    intent.setSyncParameter("synctype", 1);
                    intent.setSyncParameter("RestartSyncAtEnd", false); // forbid relaunch: Reminder is clicked when no sync so the have already updated mobile.
                    startSync(intent);
                    break;
                case "FromSAN":
                    databases = new int[] { 2, 262144 };
                    intent.setSyncParameter("databases", databases);
                    intent.setSyncParameter("synctype", 3);
                    intent.setSyncParameter("RestartSyncAtEnd", false); // forbid relaunch: SyncAtNight is when no one is watching.
                    startSync(intent);
                    break;
                case "FromSettings":
                    // FromSettings is the only source that syncs database 262144 alone.
                    databases = new int[] { 262144 };
                    intent.setSyncParameter("databases", databases);
                    intent.setSyncParameter("synctype", 0);
                    intent.setSyncParameter("RestartSyncAtEnd", false); // forbid relaunch: settings is alone so sync is faster.
                    startSync(intent);
                    break;
                case "ForResume":
                    databases = new int[] { 2, 262144 };
                    intent.setSyncParameter("databases", databases);
                    intent.setSyncParameter("synctype", 0);
                    // ForResume is the only source that allows RestartSyncAtEnd.
                    intent.setSyncParameter("RestartSyncAtEnd", true); // Allow relaunch after sync's end
                    startSync(intent);
                    break;
                case "ForSlowSync":
                    // The mapping is cleared before the intent is sent, the same step startSync
                    // takes when forceslowsync is 1.
                    PhonebackupSyncCoreServices.cleanMapping(mClient);
                    databases = new int[] { 2, 262144 };
                    intent.setSyncParameter("databases", databases);
                    intent.setSyncParameter("synctype", 0);
                    intent.setSyncParameter("RestartSyncAtEnd", false); // forbid relaunch: it's forced.
                    startSync(intent);
                    break;
                case "FromRetry":
                case "FromSplash":
                case "FromMenu":
                case INITIATED_AUTHENTICATION:
                    databases = new int[] { 2, 262144 };
                    intent.setSyncParameter("databases", databases);
                    intent.setSyncParameter("synctype", 0);
                    intent.setSyncParameter("RestartSyncAtEnd", false); // forbid relaunch: It means user is sync session, we don't want to do another.
                    startSync(intent);
                    break;
                case "FromExstFirstUse":
                    // Marks ReadyForUse for SyncCompleted and also removes the query value here.
                    mShowReadyForUse = true;
                    NavigationContext.QueryString.Remove("initiated");
                    databases = new int[] { 2, 262144 };
                    intent.setSyncParameter("databases", databases);
                    intent.setSyncParameter("synctype", 0);
                    intent.setSyncParameter("RestartSyncAtEnd", false); // forbid relaunch: It means user is sync session, we don't want to do another.
                    startSync(intent);
                    break;
                default:
                    break;
            }
        }

        /*Handle the intents coming from the sync module*/
        public void onReceiveIntent(Intent a_Intent)
        {
            Intent intentSync = a_Intent;
            String syncAction = intentSync.getAction();
            // Only ACTION_SYNC_CANNOT_START is checked. Its syncretcode extra defaults to 0 when
            // it is absent.
            if (syncAction.Equals(SyncCoreServices.ACTION_SYNC_CANNOT_START))
            {
                int syncCannotStartReasons = a_Intent.getIntExtra("syncretcode", 0);
            }
        }

        private void deactivateAutosync()
        {
            // If the schedule mode is 6, this switches it to 1 and records DoChangeAutoSync as
            // true, so activateAutosync restores 6 on the next start. Any other mode is left alone
            // and no flag is set.
            int mode = myApp.Client.readScheduleMode();
            if (mode == 6)
            {
                com.tortatra.service.phonebackupClient.PhonebackupSyncCoreServices.setPreference(mClient, "DoChangeAutoSync", true);
                myApp.Client.writeScheduleMode(1);
            }
        }

        private void activateAutosync()
        {
            // A true value restores mode 6 and clears the flag, so the restore happens only once
            // per deactivation.
            bool syncAutoActive = (bool)PhonebackupSyncCoreServices.getNativePreference(mClient, "DoChangeAutoSync", false);
            if (syncAutoActive)
            {
                myApp.Client.writeScheduleMode(6);
                com.tortatra.service.phonebackupClient.PhonebackupSyncCoreServices.setPreference(mClient, "DoChangeAutoSync", false);
            }
        }

        /// <summary>
        /// Set the synchronization urls based on the current configuration (prod, iot or temp)
        /// </summary>
        protected void SetSyncUrls()
        {
            // Sets the sync account's 3G and Wi-Fi URLs along one of two paths. When the
            // activateDebugMenu preference is true and the option menu is on, the current debug
            // config picks a URL pair. syncUrlError becomes true only for a known name (iot,
            // preprod, prod, qa or manual), and only then is the account set, so "none" or an
            // unknown name leaves the account untouched. Otherwise both URLs are read back from
            // configuration parameters, with empty-string defaults, and written to the account
            // again.
            string syncUrl3g = "";
            string syncUrlWifi = "";
            String syncCfg = "none";
            bool syncUrlError = false;

            // The preference is cast to bool, so it must be stored as a boolean. The false default
            // applies when it is missing.
            if ((bool)PhonebackupSyncCoreServices.getPreference(mClient, "activateDebugMenu", false) && AppConfig.ENABLE_SETTING_OPTION_MENU)
            {
                syncCfg = DebugSettingsManager.getCurrSyncConfig();
                switch (syncCfg)
                {
                    case "iot":
                        syncUrl3g = DebugSettingsManager.getIotUrl();
                        syncUrlWifi = DebugSettingsManager.getIotUrlWifi();
                        syncUrlError = true;
                        break;
                    case "preprod":
                        syncUrl3g = DebugSettingsManager.getPreProdUrl();
                        syncUrlWifi = DebugSettingsManager.getPreProdUrlWifi();
                        syncUrlError = true;
                        break;
                    case "prod":
                        syncUrl3g = DebugSettingsManager.getProdUrl();
                        syncUrlWifi = DebugSettingsManager.getProdUrlWifi();
                        syncUrlError = true;
                        break;
                    case "qa":
                        syncUrl3g = DebugSettingsManager.getQaUrl();
                        syncUrlWifi = DebugSettingsManager.getQaUrlWifi();
                        syncUrlError = true;
                        break;
                    case "manual":
                        syncUrl3g = DebugSettingsManager.getTempUrl();
                        syncUrlWifi = DebugSettingsManager.getTempUrlWifi();
                        syncUrlError = true;
                        break;
                }

                if (syncUrlError == true)
                {
                    Intent getURL = new Intent(SyncCoreServices.ACTION_SET_SYNC_ACCOUNT);
                    getURL.putExtra("SyncAccountUrl3g", syncUrl3g);
                    getURL.putExtra("SyncAccountUrlWifi", syncUrlWifi);
                    PhonebackupSyncCoreServices.setSyncAccount(mClient, getURL);
                }
            }
            else // collect urls retrieved from sync
            {
                syncUrl3g = PhonebackupSyncCoreServices.getConfigurationParameter(mClient, (ConfigurationParameterKeys)12288, "").ToString();
                syncUrlWifi = PhonebackupSyncCoreServices.getConfigurationParameter(mClient, (ConfigurationParameterKeys)16384, "").ToString();
                Intent getURL = new Intent(SyncCoreServices.ACTION_SET_SYNC_ACCOUNT);
                getURL.putExtra("SyncAccountUrl3g", syncUrl3g);
                getURL.putExtra("SyncAccountUrlWifi", syncUrlWifi);
                PhonebackupSyncCoreServices.setSyncAccount(mClient, getURL);
            }
        }
    }
}
