/*
 * Static facade through which the app drives a background sync service by building intents and
 * handing them to the Context. Commands that expect no answer go through sendBroadcastToService.
 * Queries follow a different path: they build a request intent and an empty reply intent with the
 * same action, pass both to SendAndReceiveBroadcast, and then read the answer from the reply's
 * extras with a fallback default. The string and int constants are the shared vocabulary of action
 * names and extra keys that sender and receiver must agree on, and several keys have identical
 * values and so address the same extra. Sync requests are built in a SyncIntent from
 * createStartSyncIntent and setSyncParameter, then sent by startSync.
 */
using System;
using System.Windows;
using com.tortatra.app;
using com.tortatra.basis;
using com.tortatra.utils;
using Intent = com.tortatra.basis.Intent;

namespace com.tortatra.service.sync
{
    /// <summary>
    /// Holds no instance state and every member is static, so the class is used only through its
    /// type name.
    /// </summary>
    public class SyncCoreServices {

        private const string TAG = "SyncCoreServices - ";
        // Actions

        // Broadcast
        public static string ACTION_CONTACT_MODIFIED = BAppConfig.INTENT + "service.sync.SyncManager.contactmodified";

        // Activity
        public static string ACTION_EDIT_LOGIN = BAppConfig.INTENT + "service.sync.SyncManager.EDIT_LOGIN";

        // Activity
        public static string ACTION_VIEW_HISTORY = BAppConfig.INTENT + "service.sync.SyncManager.VIEW_HISTORY";
        // Activity
        public static string ACTION_VIEW_MESSAGE_TOKEN_EXPIRED = BAppConfig.INTENT + "service.sync.SyncManager.VIEW_MESSAGE_TOKEN_EXPIRED";
        // Activity
        public static string ACTION_VIEW_MESSAGE_ROAMING = BAppConfig.INTENT + "service.sync.SyncManager.VIEW_MESSAGE_ROAMING";


        // Broadcast
        public static string ACTION_WIFI_AUTH_REQUESTED = BAppConfig.INTENT + "service.sync.SyncManager.wifiauthrequested";

        // Broadcast
        public static string ACTION_SYNC_TERMINATED = BAppConfig.INTENT + "service.sync.SyncManager.syncterminated";

        // Broadcast
        public static string ACTION_SYNC_STARTED = BAppConfig.INTENT + "service.sync.SyncManager.syncstarted";

        // Broadcast
        public static string ACTION_SYNC_CANNOT_START = BAppConfig.INTENT + "service.sync.SyncManager.synccannotstart";

        // Broadcast
        public static string ACTION_SYNC_ENQUEUED = BAppConfig.INTENT + "service.sync.SyncManager.syncenqueued";

        // Broadcast
        public static string ACTION_SYNC_STATE = BAppConfig.INTENT + "service.sync.SyncManager.syncstate";

        // Broadcast
        public static string ACTION_ENGINE_YET_RETAINED =
            BAppConfig.INTENT + "service.sync.SyncEngineWrapper.engine.yetretained";

        // Broadcast
        public static string ACTION_ENGINE_RELEASED =
            BAppConfig.INTENT + "service.sync.SyncEngineWrapper.engine.released";

        // Broadcast
        public static string ACTION_NOTIFICATION_CLICKED = BAppConfig.INTENT + "service.sync.SyncManager.NOTIFICATION_CLICKED";

        /// <summary>
        /// These notification action names share the BAppConfig.INTENT prefix used by most of the
        /// other action names in this class.
        /// </summary>
        public static string ACTION_NOTIFICATION_SYNC_RESULT = BAppConfig.INTENT + "service.sync.SyncManager.ACTION_NOTIFICATION_SYNC_RESULT";
        public static string ACTION_NOTIFICATION_CALENDAR_SELECTION = BAppConfig.INTENT + "service.sync.SyncManager.ACTION_NOTIFICATION_CALENDAR_SELECTED";

        // Broadcast : action sent from php server for incoming sync
        public static string ACTION_SYNC_INCOMING_MESSAGE = BAppConfig.INTENT + "service.sync.SyncManager.ACTION_SYNC_INCOMING_MESSAGE";

        // Broadcast
        public static readonly string ACTION_SYNC_RESULT = BAppConfig.INTENT + "service.sync.SyncManager.SYNC_RESULT";

        // Broadcast
        public static readonly string ACTION_SET_ACCOUNT_SETTINGS =
            BAppConfig.INTENT + "service.sync.SyncManager.setaccountsettings";

        // Broadcast
        public static readonly string ACTION_SYNC_LOGOUT = BAppConfig.INTENT + "service.sync.SyncManager.synclogout";
        // Broadcast
        public static readonly string ACTION_ACCOUNT_UPDATED = BAppConfig.INTENT + "service.sync.SyncManager.accountupdated";

        //Action pour l'autostart
        public static readonly string ACTION_ENABLE_SERVICE = BAppConfig.INTENT + "service.sync.SyncManager.ENABLE_SERVICE";

        // Broadcast
        public static readonly string ACTION_CLEAN_SUSPENDED_INFOS =
            BAppConfig.INTENT + "service.sync.SyncManager.cleansuspendedinfo";

        // Broadcast
        public static readonly string ACTION_CLEAN_SERVICE = BAppConfig.INTENT + "service.sync.SyncManager.cleanservice";

        // Broadcast
        public static readonly string ACTION_CLEAN_MAPPING = BAppConfig.INTENT + "service.sync.SyncManager.cleanmapping";

        // Broadcast
        public static readonly string ACTION_CLEAN_WBXML_LOGS =
            BAppConfig.INTENT + "service.sync.SyncManager.cleanWbxmlLogs";

        // Broadcast
        public static readonly string ACTION_SYNC_LOGIN = BAppConfig.INTENT + "service.sync.SyncManager.synclogin";

        // Broadcast
        public static readonly string ACTION_RESET_SYNC_INFO =
            BAppConfig.INTENT + "service.sync.SyncManager.resetsyncinfo";

        // Broadcast
        public static readonly string ACTION_CLEAN_PERSISTENT_INFOS =
            BAppConfig.INTENT + "service.sync.SyncManager.cleanpersistentinfos";

        // Broadcast
        public static readonly string ACTION_SET_TRANSFERT_MODE =
            BAppConfig.INTENT + "service.sync.SyncManager.settransfertmode";

        // Broadcast
        public static readonly string ACTION_TRANSFERT_MODE = BAppConfig.INTENT + "service.sync.SyncManager.transfertmode";

        /// <summary>
        ///Action pour reprendre la derniere synchro
        ///no parameter
        /// </summary>
        public static readonly string ACTION_RESUME_LAST_SYNC = BAppConfig.INTENT + "service.sync.SyncManager.resumelastsync";

        /**
         * 
         * Action pour Activer ou Désactiver la synchro auto
         * 
         * parameter :
         * 	PARAM_AUTOSYNC : active ou désactive la synchro auto
         * 
         * */
        public static readonly string ACTION_ENABLE_AUTO_SYNC = BAppConfig.INTENT + "service.sync.SyncManager.actionenableautosync";
        /// <summary>
        /// Protected, so code outside this class and its subclasses reaches it only through
        /// hideNotification, which pairs it with the equally protected PARAM_SIMPLE_NOTIF key.
        /// </summary>
        protected static readonly string ACTION_HIDE_NOTIFICATION = BAppConfig.INTENT + "service.sync.SyncManager.actionhidenotification";

        /**
        * Action pour lancer une sync
        * No parameter, use setSyncParameter to define options
        * */
        public static readonly string ACTION_START_SYNC = BAppConfig.INTENT + "service.sync.SyncManager.startsync";

        /**
         * Action pour stopper sync en cours
         * 
         * Optional parameter :
         * 		PARAM_CLOSE_CONNECTION : true/false force la deconnection
         * */
        public static readonly string ACTION_STOP_SYNC = BAppConfig.INTENT + "service.sync.SyncManager.stopsync";

        /**
         * Action pour recuperer l'etat de la sync
         * 
         * Sends back :
         * 		PARAM_SYNC_STARTED : true/false
         * */
        public static readonly string ACTION_IS_SYNC_STARTED = BAppConfig.INTENT + "service.sync.SyncManager.issyncstarted";

        /// <summary>
        /// Sent by setPreference with PARAM_PREFERENCE_NAME and PARAM_PREFERENCE_VALUE, and no
        /// reply is awaited.
        /// </summary>
        public static readonly string ACTION_SET_PREFERENCE = BAppConfig.INTENT + "service.sync.SyncManager.setPreference";
        /// <summary>
        /// Used as both the request action and the reply action by getPreference and the typed
        /// preference readers, and the reply carries the answer under PARAM_PREFERENCE_VALUE.
        /// </summary>
        public static readonly string ACTION_GET_PREFERENCE = BAppConfig.INTENT + "service.sync.SyncManager.getPreference";
        public static readonly string ACTION_GET_NATIVE_PREFERENCE =
            BAppConfig.INTENT + "service.sync.SyncManager.getNativePreference";
        /// <summary>
        /// Unlike the neighbouring actions this is a bare name without the BAppConfig.INTENT
        /// prefix, so a receiver must match this literal text.
        /// </summary>
        public static readonly string ACTION_GET_CONFIGURATION_PARAMETER = "GetConfigurationParameter";

        // Actions for history management
        public static readonly string ACTION_CLEAN_SYNC_HISTORY =
            BAppConfig.INTENT + "service.sync.SyncManager.cleanSyncHistory";
        /// <summary>
        /// Requested by getSyncHistory together with SYNC_HISTORY_ID to select one entry.
        /// </summary>
        public static readonly string ACTION_GET_SYNC_HISTORY =
            BAppConfig.INTENT + "service.sync.SyncManager.getSyncHistory";
        /// <summary>
        /// Requested by getSyncHistoryDates with no extras.
        /// </summary>
        public static readonly string ACTION_GET_SYNC_HISTORY_DATES =
            BAppConfig.INTENT + "service.sync.SyncManager.getSyncHistoryDates";

        //Action for sync account
        public static readonly string ACTION_GET_SYNC_ACCOUNT =
            BAppConfig.INTENT + "service.sync.SyncManager.getSyncAccount";
        /// <summary>
        /// Action of the local reply intent in setSyncAccount, while the request action comes from
        /// the caller's intent.
        /// </summary>
        public static readonly string ACTION_SET_SYNC_ACCOUNT =
            BAppConfig.INTENT + "service.sync.SyncManager.setSyncAccount";

        // Actions for schedule
        public static readonly string ACTION_REMINDER_ALARM = "com.tortatra.SyncScheduleManager.phonebackup.reminderalarm";
        /// <summary>
        /// The schedule actions are fixed literal strings rather than BAppConfig.INTENT-based
        /// names. resetSchedule sends this one with PARAM_FIRST_TIME.
        /// </summary>
        public static readonly string ACTION_SET_SCHEDULE =
            "com.tortatra.SyncScheduleManager.phonebackup.setschedule";
        /// <summary>
        /// Sent by setScheduleOnOff with PARAM_ON_OFF.
        /// </summary>
        public static readonly string ACTION_SET_ONOFF_SCHEDULE =
            "com.tortatra.SyncScheduleManager.phonebackup.setonoffschedule";
        /// <summary>
        /// Sent by resetScheduleSettings with no extras.
        /// </summary>
        public static readonly string ACTION_RESET_SCHEDULE_SETTINGS =
            "com.tortatra.SyncScheduleManager.phonebackup.resetschedulesettings";
        public static readonly string ACTION_SET_SCHEDULE_MODE =
            "com.tortatra.SyncScheduleManager.phonebackup.setschedulemode";
        public static readonly string ACTION_GET_SCHEDULE_MODE =
            "com.tortatra.SyncScheduleManager.phonebackup.getschedulemode";

        public static string ACTION_SAVE_SIM_NUMBER =
            BAppConfig.INTENT + "service.impl.PhoneStateManager.savesimnumber";
        /// <summary>
        /// Sent without extras by getSimSwap, which is void, so no answer comes back to the caller
        /// through that call.
        /// </summary>
        public static string ACTION_CHECK_SIM_SWAP =
            BAppConfig.INTENT + "service.impl.PhoneStateManager.checksimswap";
        public static string ACTION_RESET_SIM_NUMBER =
            BAppConfig.INTENT + "service.impl.PhoneStateManager.resetsimnumber";
        public static string ACTION_RESET_SIM_SWAP =
            BAppConfig.INTENT + "service.impl.PhoneStateManager.resetsimswap";
        /// <summary>
        /// Sent by getSimMCC, which is void, so the caller gets no value from the call itself. The
        /// result action names further down are the inbound counterparts of these requests.
        /// </summary>
        public static string ACTION_GET_SIM_MCC =
            BAppConfig.INTENT + "service.impl.PhoneStateManager.getsimmcc";
        public static string ACTION_GET_SIM_MCC_AND_MNC =
            BAppConfig.INTENT + "service.impl.PhoneStateManager.getsimmccandmnc";
        public static string ACTION_GET_SIM_STATE =
            BAppConfig.INTENT + "service.impl.PhoneStateManager.getsimstate";
        public static string ACTION_GET_MSISDN =
            BAppConfig.INTENT + "service.impl.PhoneStateManager.getmsisdn";

        // MCC MNC Received
        public static string ACTION_SIM_MCC_RESULT =
            BAppConfig.INTENT + "service.impl.PhoneStateManager.mccresult";
        /// <summary>
        /// Inbound counterpart of ACTION_GET_SIM_MCC_AND_MNC, next to ACTION_SIM_MCC_RESULT for the
        /// MCC-only request.
        /// </summary>
        public static string ACTION_SIM_MCC_MNC_RESULT =
            BAppConfig.INTENT + "service.impl.PhoneStateManager.mccmncresult";
        public static string ACTION_SIM_READY_RESULT =
            BAppConfig.INTENT + "service.impl.PhoneStateManager.simready";
        public static string ACTION_MSISDN_RESULT =
            BAppConfig.INTENT + "service.impl.PhoneStateManager.msisdn";

        public static readonly string ACTION_STOP_LISTENING_BROADCAST =
            BAppConfig.INTENT + "service.sync.SyncManager.stoplisteningbroadcast";

        // Extras

        // Sync parameters

        public const string PARAM_SYNCENGINE_MUTEX_STATE =
            "paramsyncenginemutexstate";

        /// <summary>
        /// Extra keys set by syncIncomingMobileNetworkMessage, and all three values are passed on
        /// as strings without checks.
        /// </summary>
        public const string PARAM_DIGEST = "paramdigest";
        public const string PARAM_HEADER = "paramheader";
        public const string PARAM_BODY = "parambody";

        public const string PARAM_TRANSFERT_MODE = "paramtransfertmode";



        /// <summary>
        /// String values for the SYNC_SERVICE_SYNC_MAIN_TYPE extra, and every start helper in this
        /// class sets SYNC_TYPE_SYNC. They are separate from the int SYNC_TYPE_MANUAL family, which
        /// goes under SYNC_SERVICE_SYNC_TYPE.
        /// </summary>
        public const string SYNC_TYPE_BACKUP = "backup";
        public const string SYNC_TYPE_RESTORE = "restore";
        public const string SYNC_TYPE_SYNC = "sync";

        // Extra returned by start sync : true/false/error. If false, check SYNC_RET_ERROR to have a reason
        public const string SYNC_IN_PROGRESS = "syncinprogress";
        // Extra returned by start sync and stop sync, error code
        public const string SYNC_RET_ERROR = "syncretcode";
        // Extra that defines the type of sync command
        public const string SYNC_CMD = "synccmd";

        /// <summary>
        /// Value for SYNC_CMD set by startAllBasesSync, whereas the contact, message and apps
        /// helpers take the command from their caller.
        /// </summary>
        public const int SYNC_CMD_MULTI_DBS = 1;

        // options used to customize the sync operation

        //Parameter to indicate sync modes (client/server)
        public const string SYNC_SERVICE_MODES = "syncmodes";

        /// <summary>
        /// Key for an int[] of database ids. The start helpers pass fixed lists: startAllBasesSync
        /// sends {2}, startContactSync sends {32, 2}, startSmsSync sends {64} and startAppsSync
        /// sends {128}.
        /// </summary>
        public const string SYNC_SERVICE_DATABASES = "databases";
        public const string SYNC_SERVICE_SUSPEND_ALLOWED = "suspendallowed";

        // Type of Sync, can be MANUAL, SCHEDULED, CLIENT_ALERT, SERVER_ALERT
        public const string SYNC_SERVICE_SYNC_TYPE = "synctype";

        // Type of Sync(not for substype) SYNC, BACKUP or RESTORE
        public const string SYNC_SERVICE_SYNC_MAIN_TYPE = "syncmaintype";
        public const string SYNC_SERVICE_RETRY_ALLOWED = "retryallowed";
        public const string SYNC_SERVICE_STOP_IF_NO_CHANGE = "stopifnochange";
        public const string SYNC_SERVICE_RESUME = "resume";
        /// <summary>
        /// Set by startAllBasesSync from syncWhileRoaming, and syncWhileRoaming also uses it as the
        /// preference name, so the same string is both an extra key and a stored-setting name.
        /// </summary>
        public const string SYNC_SERVICE_ROAMING = "roaming";
        public const string SYNC_SERVICE_RETRY_SYNC = "retrysync";
        public const string SYNC_SERVICE_RESTART_SYNC_AT_END = "RestartSyncAtEnd";
        public const string SYNC_SERVICE_ENQUEUE = "Enqueue";

        // Info on syncinprogress
        public const string PHOTO_IDS = "photoids";
        public const string VIDEO_IDS = "videoids";
        public const string EXCLUDE_PHOTOS = "excludephotoguids";
        public const string EXCLUDE_VIDEOS = "excludevideoguids";

        // last info on sync state
        public const string SYNC_STATE = "syncstate";
        public const string ITEM_COUNT = "itemcount";
        public const string SIZE = "size";
        public const string DATABASE_ID = "databaseid";
        public const string SYNC_OK = "syncok";
        public const string SYNC_DBS = "syncdbs";
        public const string SYNC_COOKIES = "cookies";
        public const string SYNC_LIST_DB = "synclistdb";
        public const string SYNC_LIST_RESULTS = "synclistresults";
        /// <summary>
        /// Same string as SYNC_SERVICE_SYNC_TYPE, so either constant reads or writes the same
        /// extra.
        /// </summary>
        public const string SYNC_TYPE = "synctype";
        public const string PARAM_CODE = "code";
        /// <summary>
        /// Same value as SYNC_SERVICE_ITEM_NAME, so the two keys are interchangeable.
        /// </summary>
        public const string ITEM_NAME = "itemname";

        public const string CURRENT_ITEM = "currentitem";
        public const string CURRENT_SIZE = "currentsize";

        //media info
        public const string SYNC_SERVICE_MEDIA_TYPE = "mediatype";
        public const string SYNC_SERVICE_COUNT = "count";
        public const string SYNC_SERVICE_FOLDER_GUID = "folderguid";
        public const string SYNC_SERVICE_START_POS = "startpos";
        public const string SYNC_SERVICE_WIDTH = "width";
        public const string SYNC_SERVICE_HEIGHT = "height";
        public const string PHOTO_GUIDS = "photoguids";
        public const string VIDEO_GUIDS = "videoguids";

        //doclib
        public const string FILE_PATHS = "fileids";

        // Media db
        public const string MEDIA_GUIDS = "mediaguids";
        public const string EXCLUDE_MEDIA = "excludemediaguids";

        // Service Const
        public const string SYNC_MODES = "syncmodes";

        public const string SYNC_SERVICE_OWNER_UID = "owneruid";

        public const string SYNC_SERVICE_STORE_DIRECTORY = "StoreDirectory";

        public const string SYNC_SERVICE_FOLDER_NAME = "foldername";
        public const string SYNC_SERVICE_PAGE = "page";
        public const string SYNC_SERVICE_NB_ITEM_PER_PAGE = "nbItemPerPage";


        public const string SYNC_SERVICE_ACTION_NOTIF_INTENT = "ActionNotifIntent";

        /// <summary>
        /// Singular key, a different string from the plural "syncmodes" used by SYNC_SERVICE_MODES
        /// and SYNC_MODES.
        /// </summary>
        public const string SYNC_SERVICE_MODE = "syncmode";
        public const string SYNC_SERVICE_DETACH = "detachsync";
        public const string SYNC_SERVICE_ITEM_NAME = "itemname";
        public const string SYNC_SERVICE_ITEM_LUID = "itemluid";
        public const string SYNC_SERVICE_REFRESH_SYNC_DATE = "RefreshSyncDate";

        // Integrity Check return infos
        public const string CHECK_MOD_OK = "checkModOk";
        public const string CHECK_MOD_NB = "checkModNb";

        //params
        public const string PARAM_USERNAME = "username";
        /// <summary>
        /// Sent together with PARAM_USERNAME by login, and the password travels as an ordinary
        /// string extra of the intent.
        /// </summary>
        public const string PARAM_PASSWORD = "password";
        public const string PARAM_VALUE = "value";

        public const string PARAM_SOURCE = "source";
        public const int SOURCE_SYNC = 0x0;



        /// <summary>
        /// Extra for ACTION_STOP_SYNC, set by stopSync from its a_ForceCloseConnection argument.
        /// </summary>
        public const string PARAM_CLOSE_CONNECTION = "closeconnection";
        /// <summary>
        /// Extra for ACTION_RESET_SYNC_INFO, set by resetSyncInfos.
        /// </summary>
        public const string PARAM_RESET_URL = "reseturl";
        /// <summary>
        /// Both enableAutoSync overloads send PARAM_AUTOSYNC together with PARAM_SYNCABLE, and the
        /// public overload always sets PARAM_SYNCABLE to true.
        /// </summary>
        public const string PARAM_AUTOSYNC = "autosync";
        public const string PARAM_SYNCABLE = "syncable";
        protected const string PARAM_SIMPLE_NOTIF = "simplenotification";
        /// <summary>
        /// Reply key read by isSyncing, and a reply without it counts as not syncing.
        /// </summary>
        public const string PARAM_SYNC_STARTED = "syncStarted";
        /// <summary>
        /// Request keys for ACTION_GET_PREFERENCE. The name selects the setting, and the default is
        /// sent with the request and also used locally when the reply lacks PARAM_PREFERENCE_VALUE.
        /// </summary>
        public const string PARAM_PREFERENCE_NAME = "PreferenceName";
        public const string PARAM_PREFERENCE_DEFAULT_VALUE = "PreferenceDefaultValue";
        /// <summary>
        /// Reply key for ACTION_GET_PREFERENCE and request key for ACTION_SET_PREFERENCE, so one
        /// name covers both directions.
        /// </summary>
        public const string PARAM_PREFERENCE_VALUE = "PreferenceValue";

        public const string PARAM_CONFIGURATION_PARAMETER_NAME = "ConfigurationParameterName";
        public const string PARAM_CONFIGURATION_PARAMETER_VALUE = "ConfigurationParameterValue";

        /// <summary>
        /// Request key of getSyncHistory. The other SYNC_HISTORY_ keys are names for values in the
        /// reply intent and are not read in this class.
        /// </summary>
        public const string SYNC_HISTORY_ID = "SyncHistoryId";
        public const string SYNC_HISTORY_DATE = "SyncHistoryDate";
        public const string SYNC_HISTORY_ERROR = "SyncHistoryError";
        public const string SYNC_HISTORY_SIZE = "SyncHistorySize";
        public const string SYNC_HISTORY_DURATION = "SyncHistoryDuration";
        public const string SYNC_HISTORY_DB_NUMBER = "SyncHistoryDbNumber";
        public const string SYNC_HISTORY_DB_ID = "SyncHistoryDbId";
        public const string SYNC_HISTORY_LAST_ERROR = "SyncHistoryLastError";
        public const string SYNC_HISTORY_CLIENT_ADDED = "SyncHistoryClientAdded";
        public const string SYNC_HISTORY_CLIENT_UPDATED = "SyncHistoryClientUpdated";
        public const string SYNC_HISTORY_CLIENT_DELETED = "SyncHistoryClientDeleted";
        public const string SYNC_HISTORY_SERVER_ADDED = "SyncHistoryServerAdded";
        public const string SYNC_HISTORY_SERVER_UPDATED = "SyncHistoryServerUpdated";
        public const string SYNC_HISTORY_SERVER_DELETED = "SyncHistoryServerDeleted";

        public const string SYNC_ACCOUNT_LOGIN = "SyncAccountLogin";
        public const string SYNC_ACCOUNT_PASSWORD = "SyncAccontPassword";
        public const string SYNC_ACCOUNT_URL_3G = "SyncAccountUrl3g";
        public const string SYNC_ACCOUNT_URL_WIFI = "SyncAccountUrlWifi";

        /// <summary>
        /// Sent by resetSchedule as a boolean.
        /// </summary>
        public const string PARAM_FIRST_TIME = "firstTime";
        public const string PARAM_FIRST_DELAY = "firstDelay";
        /// <summary>
        /// Sent by setScheduleOnOff as a boolean.
        /// </summary>
        public const string PARAM_ON_OFF = "onoff";
        public const string SCHEDULE_MODE = "schedulemode";

        /// <summary>
        /// enableSyncable compares the stored synconceperday preference with REMINDER_NONE. A
        /// stored 0 turns auto sync on, and any other value, such as REMINDER_DAILY (2), turns it
        /// off.
        /// </summary>
        public const int REMINDER_NONE = 0;
        public const int REMINDER_DAILY = 2;
        public const int REMINDER_WEEKLY = 3;
        public const int REMINDER_MONTHLY = 4;
        // Constants for type of sync
        public const int SYNC_TYPE_MANUAL = 0x0;
        /// <summary>
        /// SYNC_TYPE_MANUAL and these are int values for SYNC_SERVICE_SYNC_TYPE, and the start
        /// helpers pass them through unchanged from their a_SyncType argument.
        /// </summary>
        public const int SYNC_TYPE_SCHEDULED = 0x1;
        public const int SYNC_TYPE_CLIENT_ALERT = 0x2;
        public const int SYNC_TYPE_SERVER_ALERT = 0x3;

        // Position of info in prefs for app update.
        public const int NEW_VERSION_AVAILABLE = 1;
        public const int NEW_VERSION_CRITICAL = 2;

        // messages
        public static string MESSAGE_SIM_COUNTRY = "simCountry";
        public static string MESSAGE_SIM_NETWORK = "simNetwork";
        public static string MESSAGE_SIM_MCC_MNC = "simMccMnc";
        public static string MESSAGE_SIM_SWAP = "simswap";
        public static string MESSAGE_SIM_NUMBER = "simnumber";
        public static string MESSAGE_MSISDN = "msisdn";
        public static string MESSAGE_SCHEDULE_MODE = "scheduleMode";

        /// <summary>
        /// Each call returns a new SyncIntent holding only the ACTION_START_SYNC action. Callers
        /// add options through setSyncParameter before passing it to startSync.
        /// </summary>
        public static SyncIntent createStartSyncIntent() {
            return new SyncIntent(SyncCoreServices.ACTION_START_SYNC);
        }

        #region SyncCoreServices Actions

        /// <summary>
        /// Returns false without sending anything when either argument is null. Otherwise it
        /// returns what sendBroadcastToService reports for the wrapped mIntent. The log lines run
        /// only when BAppConfig.DEBUG is set.
        /// </summary>
        public static bool startSync(Context a_Context, SyncIntent a_SyncIntent)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "SyncCoreServices - startSync");
            }
            if ((a_Context != null) && (a_SyncIntent != null))
            {
                return a_Context.sendBroadcastToService(a_SyncIntent.mIntent);
            }
            else
            {
                if (BAppConfig.DEBUG)
                {
                    Log.d("PHONEBACKUP", "SyncCoreServices - startSync sync session invalid");
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a multi-database request for the fixed id list {2} and sends it, ignoring
        /// startSync's result. The roaming option comes from syncWhileRoaming, so a preference
        /// round trip to the service happens before the start request is broadcast. A null
        /// a_Context therefore fails inside that round trip rather than being caught by startSync's
        /// null check.
        /// </summary>
        public static void startAllBasesSync(Context a_Context, bool a_StopIfNoChange, int a_SyncType)
        {
            // multi dbs type sync
            SyncIntent syncIntent = SyncCoreServices.createStartSyncIntent();
            syncIntent.setSyncParameter(SyncCoreServices.SYNC_CMD,
                    SyncCoreServices.SYNC_CMD_MULTI_DBS);
            syncIntent.setSyncParameter(
                    SyncCoreServices.SYNC_SERVICE_DATABASES,
                    new int[] { 2 }
            );
            syncIntent.setSyncParameter(SyncCoreServices.SYNC_SERVICE_SYNC_MAIN_TYPE, SyncCoreServices.SYNC_TYPE_SYNC);
            syncIntent.setSyncParameter(SyncCoreServices.SYNC_SERVICE_ROAMING, SyncCoreServices.syncWhileRoaming(a_Context));
            syncIntent.setSyncParameter(SyncCoreServices.SYNC_SERVICE_SYNC_TYPE, a_SyncType);
            syncIntent.setSyncParameter(SyncCoreServices.SYNC_SERVICE_STOP_IF_NO_CHANGE, a_StopIfNoChange);
            SyncCoreServices.startSync(a_Context, syncIntent); 
        }

        /// <summary>
        /// Takes the command from the caller instead of forcing SYNC_CMD_MULTI_DBS and sends the
        /// fixed database list {32, 2}. It sets neither the roaming nor the stop-if-no-change
        /// option, and startSync's return value is dropped.
        /// </summary>
        public static void startContactSync(Context a_Context, int a_SyncType, int a_SyncCmd) { 
            SyncIntent s = SyncCoreServices.createStartSyncIntent();
            s.setSyncParameter(SyncCoreServices.SYNC_CMD, a_SyncCmd);
            s.setSyncParameter(SyncCoreServices.SYNC_SERVICE_DATABASES, new int[] { 32, 2 });
            s.setSyncParameter(SyncCoreServices.SYNC_SERVICE_SYNC_MAIN_TYPE, SyncCoreServices.SYNC_TYPE_SYNC);
            s.setSyncParameter(SyncCoreServices.SYNC_SERVICE_SYNC_TYPE, a_SyncType);
            SyncCoreServices.startSync(a_Context, s);
        }

        // Sync the messages database
        public static void startSmsSync(Context a_Context, int a_SyncType, int a_SyncCmd) {
            // Same shape as startContactSync with the single id 64. A null a_Context makes
            // startSync skip the send, and no error reaches the caller.
            SyncIntent s = SyncCoreServices.createStartSyncIntent();
            s.setSyncParameter(SyncCoreServices.SYNC_CMD, a_SyncCmd);
            s.setSyncParameter(SyncCoreServices.SYNC_SERVICE_DATABASES, new int[] { 64 });
            s.setSyncParameter(SyncCoreServices.SYNC_SERVICE_SYNC_MAIN_TYPE, SyncCoreServices.SYNC_TYPE_SYNC);
            s.setSyncParameter(SyncCoreServices.SYNC_SERVICE_SYNC_TYPE, a_SyncType);
            SyncCoreServices.startSync(a_Context, s);
        }

        // Sync the database Apps
        public static void startAppsSync(Context a_Context, int a_SyncType, int a_SyncCmd) {
            // Same shape as startSmsSync with the single id 128.
            SyncIntent s = SyncCoreServices.createStartSyncIntent();
            s.setSyncParameter(SyncCoreServices.SYNC_CMD, a_SyncCmd);
            s.setSyncParameter(SyncCoreServices.SYNC_SERVICE_DATABASES, new int[] { 128 });
            s.setSyncParameter(SyncCoreServices.SYNC_SERVICE_SYNC_MAIN_TYPE, SyncCoreServices.SYNC_TYPE_SYNC);
            s.setSyncParameter(SyncCoreServices.SYNC_SERVICE_SYNC_TYPE, a_SyncType);
            SyncCoreServices.startSync(a_Context, s);
        }

        /// <summary>
        /// Send stop sync intent
        /// </summary>
        /// <param name="a_Context"></param>
        /// <param name="a_ForceCloseConnection"></param>
        public static void stopSync(Context a_Context, bool a_ForceCloseConnection)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "SyncCoreServices - stopSync");
            }
            // Unlike startSync this has no null check, so a_Context must be non-null.
            // setSyncParameter returns the SyncIntent, which allows chaining, and mIntent is the
            // underlying intent that is actually sent.
            a_Context.sendBroadcastToService(new SyncIntent(ACTION_STOP_SYNC).setSyncParameter(PARAM_CLOSE_CONNECTION, a_ForceCloseConnection).mIntent);
        }

        /// <summary>
        /// Send resume last sync intent
        /// </summary>
        /// <param name="a_Context"></param>
        public static void resumeLastSync(Context a_Context)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "SyncCoreServices - resumeLastSync");
            }
            // The intent carries no extras, so what gets resumed depends entirely on the receiving
            // side.
            a_Context.sendBroadcastToService(new SyncIntent(ACTION_RESUME_LAST_SYNC).mIntent);
        }


        public static void cleanService(Context a_Context)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "SyncCoreServices - cleanService");
            }
            // Sends ACTION_CLEAN_SERVICE with no extras, and nothing is returned to confirm it was
            // handled.
            a_Context.sendBroadcastToService(new SyncIntent(ACTION_CLEAN_SERVICE).mIntent);
        }

        /// <summary>
        /// Set service login and password
        /// </summary>
        /// <param name="a_context"></param>
        /// <param name="a_username"></param>
        /// <param name="a_password"></param>
        public static void login(Context a_context, string a_username, string a_password)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "SyncCoreServices - login");
            }
            // Both credentials are chained onto one SyncIntent and sent together in a single
            // broadcast, and a null context is not guarded here.
            a_context.sendBroadcastToService(new SyncIntent(ACTION_SYNC_LOGIN)
                .setSyncParameter(PARAM_USERNAME, a_username)
                .setSyncParameter(PARAM_PASSWORD, a_password).mIntent);
        }

        /// <summary>
        /// Set service logout
        /// </summary>
        /// <param name="a_context"></param>
        public static void logout(Context a_context)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "SyncCoreServices - logout");
            }
            // No sync parameters are attached, so a plain Intent is sent rather than a SyncIntent.
            a_context.sendBroadcastToService(new Intent(ACTION_SYNC_LOGOUT));
        }

        /// <summary>
        /// Request if sync is started
        /// </summary>
        /// <param name="a_Context"></param>
        /// <returns></returns>
        public static bool isSyncing(Context a_Context)
        {
            // A null context answers false without contacting the service.
            if (null != a_Context)
            {
                // call the service
                Intent i = new Intent(ACTION_IS_SYNC_STARTED);

                // The reply intent shares the request's action and starts empty.
                // SendAndReceiveBroadcast fills it, and a missing PARAM_SYNC_STARTED gives the
                // false default.
                Intent ret = new Intent(ACTION_IS_SYNC_STARTED);
                a_Context.SendAndReceiveBroadcast(i, ret);
                return ret.getBooleanExtra(PARAM_SYNC_STARTED, false);
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Reads a boolean preference with default false, and the default is both sent to the
        /// service and used if the reply lacks a value. Convert.ToBoolean turns a null value into
        /// false and parses strings such as "True", but throws for other text.
        /// </summary>
        public static bool syncBackupProduct(Context a_Context)
        {
            if (null != a_Context)
            {
                // call the service
                Intent i = new Intent(ACTION_GET_PREFERENCE).putExtra(PARAM_PREFERENCE_NAME, "backpupproduct").putExtra(PARAM_PREFERENCE_DEFAULT_VALUE, false);

                Intent ret = new Intent(ACTION_GET_PREFERENCE);
                a_Context.SendAndReceiveBroadcast(i, ret);
                object o = ret.getExtra(PARAM_PREFERENCE_VALUE, false);
                return Convert.ToBoolean(o);
            }
            return false;
        }

        /// <summary>
        /// Reads a size limit in the same way with default 0. Convert.ToInt64 widens an int reply
        /// and maps null to 0, so 0 also comes back for a null context.
        /// </summary>
        public static long syncMaxPhotoSize(Context a_Context)
        {
            if (null != a_Context)
            {
                // call the service
                Intent i = new Intent(ACTION_GET_PREFERENCE).putExtra(PARAM_PREFERENCE_NAME, "maxphotosize").putExtra(PARAM_PREFERENCE_DEFAULT_VALUE, 0);

                Intent ret = new Intent(ACTION_GET_PREFERENCE);
                a_Context.SendAndReceiveBroadcast(i, ret);
                object o = ret.getExtra(PARAM_PREFERENCE_VALUE, 0);
                return Convert.ToInt64(o);
            }
            return 0;
        }

        /// <summary>
        /// Same round trip as syncMaxPhotoSize with its own preference name and default 0.
        /// </summary>
        public static long syncMaxVideoSize(Context a_Context)
        {
            if (null != a_Context)
            {
                // call the service
                Intent i = new Intent(ACTION_GET_PREFERENCE).putExtra(PARAM_PREFERENCE_NAME, "maxvideosize").putExtra(PARAM_PREFERENCE_DEFAULT_VALUE, 0);

                Intent ret = new Intent(ACTION_GET_PREFERENCE);
                a_Context.SendAndReceiveBroadcast(i, ret);
                object o = ret.getExtra(PARAM_PREFERENCE_VALUE, 0);
                return Convert.ToInt64(o);
            }
            return 0;
        }

        /// <summary>
        /// Same round trip as syncMaxPhotoSize with its own preference name and default 0.
        /// </summary>
        public static long syncMaxFileSize(Context a_Context)
        {
            if (null != a_Context)
            {
                // call the service
                Intent i = new Intent(ACTION_GET_PREFERENCE).putExtra(PARAM_PREFERENCE_NAME, "maxfilesize").putExtra(PARAM_PREFERENCE_DEFAULT_VALUE, 0);

                Intent ret = new Intent(ACTION_GET_PREFERENCE);
                a_Context.SendAndReceiveBroadcast(i, ret);
                object o = ret.getExtra(PARAM_PREFERENCE_VALUE, 0);
                return Convert.ToInt64(o);
            }
            return 0;
        }

        /// <summary>
        /// Returns a new one-element array on each call, so a caller may change it without
        /// affecting later calls. The context is not consulted.
        /// </summary>
        public static int[] getDbIdsForAutoSync(Context context)
        {
            return new int[]{2};
        }

        /// <summary>
        /// Request server url from the service preferences
        /// </summary>
        /// <param name="a_Context"></param>
        /// <returns></returns>
        public static string getServerUrl(Context a_Context)
        {
            // call the service
            Intent i = new Intent(ACTION_GET_PREFERENCE).putExtra(PARAM_PREFERENCE_NAME, "syncserverurl").putExtra(PARAM_PREFERENCE_DEFAULT_VALUE, "");

            // There is no null check on a_Context. Convert.ToString turns a null reply value into
            // an empty string, so the method returns an empty string rather than null when nothing
            // is stored.
            Intent ret = new Intent(ACTION_GET_PREFERENCE);
            a_Context.SendAndReceiveBroadcast(i, ret);
            object o = ret.getExtra(PARAM_PREFERENCE_VALUE, "");
            string strRet = Convert.ToString(o);
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP_SRV", "SyncCoreServices - getServerUrl - strRet " + strRet);
            }
            return strRet;
        }

        /// <summary>
        /// Request wifi server url from the service preferences,
        /// falls back to the server url if empty
        /// </summary>
        /// <param name="a_Context"></param>
        /// <returns></returns>
        public static string getServerUrlWifi(Context a_Context)
        {
            // call the service
            Intent i = new Intent(ACTION_GET_PREFERENCE).putExtra(PARAM_PREFERENCE_NAME, "syncserverurlwifi").putExtra(PARAM_PREFERENCE_DEFAULT_VALUE, "");

            // The first round trip asks for the wifi-specific preference with an empty default.
            Intent ret = new Intent(ACTION_GET_PREFERENCE);
            a_Context.SendAndReceiveBroadcast(i, ret);
            object o = ret.getExtra(PARAM_PREFERENCE_VALUE, "");
            String strRet = Convert.ToString(o);
            // If syncserverurlwifi is empty and syncserverurl holds a URL, that URL is returned at
            // the cost of a second request through getServerUrl. If both are empty, the result is
            // the empty string.
            if (TextUtils.isEmpty(strRet))
            {
                strRet = SyncCoreServices.getServerUrl(a_Context);
            }
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP_SRV", "SyncCoreServices - getServerUrlWifi - strRet " + strRet);
            }
            return strRet;
        }

       
        /// <summary>
        /// return sync while roaming setting
        /// </summary>
        /// <param name="a_Context"></param>
        /// <returns></returns>
        public static bool syncWhileRoaming(Context a_Context)
        {
            // The local fallback is true, so a reply without a value allows syncing while roaming.
            // a_Context must be non-null because it is used directly.
            Intent i = new Intent(ACTION_GET_PREFERENCE).putExtra(PARAM_PREFERENCE_NAME, SYNC_SERVICE_ROAMING).putExtra(PARAM_PREFERENCE_DEFAULT_VALUE, true);

            Intent ret = new Intent(ACTION_GET_PREFERENCE);
            a_Context.SendAndReceiveBroadcast(i, ret);
            object o = ret.getExtra(PARAM_PREFERENCE_VALUE, true);
            bool bPref = Convert.ToBoolean(o);
            // The branches differ only in the debug log line, and the result always equals bPref.
            if (bPref)
            {
                if (BAppConfig.DEBUG)
                {
                    Log.d("PHONEBACKUP_SRV", "SyncCoreServices - syncWhileRoaming = true");
                }
                return true;
            }
            else
            {
                if (BAppConfig.DEBUG)
                {
                    Log.d("PHONEBACKUP_SRV", "SyncCoreServices - syncWhileRoaming = false");
                }
                return false;
            }
        }


        #region Preferences
        /// <summary>
        /// Set Autosync
        /// </summary>
        /// <param name="a_Context"></param>
        /// <param name="a_AutoSync"></param>
        public static void enableAutoSync(Context a_Context, bool a_AutoSync)
        {
            // Always sends PARAM_SYNCABLE as true, so use the protected overload to send false. A
            // null context sends nothing.
            if (a_Context != null)
            {
                a_Context.sendBroadcastToService(new Intent(ACTION_ENABLE_AUTO_SYNC).putExtra(PARAM_AUTOSYNC, a_AutoSync).putExtra(PARAM_SYNCABLE, true));
            }
        }


        public static void startDownloadNewVersion(Context a_Context)
        {
        }

        /// <summary>
        /// reset all sync infos : slow sync flag for ONE, backup flag for all.save
        /// </summary>
        /// <param name="a_Context"></param>
        /// <param name="resetUrl"></param>
        public static void resetSyncInfos(Context a_Context, bool resetUrl)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "SyncCoreServices - resetSyncInfos");
            }
            // resetUrl travels as PARAM_RESET_URL, and the receiver of ACTION_RESET_SYNC_INFO
            // decides what is reset.
            a_Context.sendBroadcastToService(new Intent(ACTION_RESET_SYNC_INFO).putExtra(PARAM_RESET_URL, resetUrl));
         }
        /// <summary>
        /// Public entry point for the protected ACTION_HIDE_NOTIFICATION action and
        /// PARAM_SIMPLE_NOTIF key, so outside callers never handle those names directly.
        /// </summary>
        public static void hideNotification(Context a_Context, bool a_SimpleNotif)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "SyncCoreServices - hideNotification");
            }
            a_Context.sendBroadcastToService(new Intent(ACTION_HIDE_NOTIFICATION).putExtra(PARAM_SIMPLE_NOTIF, a_SimpleNotif));
        }

        // schedule
        public static void enableScheduleSync(Context a_Context, bool a_Enabled)
        {
        }

        /// <summary>
        /// Reads synconceperday with default REMINDER_NONE, turns auto sync on only when the value
        /// equals REMINDER_NONE, and forwards a_Syncable. For example, a stored 0 gives auto sync
        /// true and a stored 3 gives false.
        /// </summary>
        protected static void enableSyncable(Context a_Context, bool a_Syncable)
        {
            object obj = getPreference(a_Context, "synconceperday", REMINDER_NONE);
            bool bAutoSync = false;
            // Only FormatException, thrown for a non-numeric string, is caught. Other conversion
            // failures such as InvalidCastException propagate to the caller.
            try
            {
                bAutoSync = Convert.ToInt32(obj) == REMINDER_NONE;
            }
            catch (FormatException)
            {
                // A stored value that is not a number leaves auto sync off.
            }
            enableAutoSync(a_Context, bAutoSync, a_Syncable);
        }
        /// <summary>
        /// Overload that lets the caller choose PARAM_SYNCABLE, and both extras go in one intent. A
        /// null context sends nothing.
        /// </summary>
        protected static void enableAutoSync(Context a_Context, bool a_AutoSync, bool a_Syncable)
        {
            if (a_Context != null)
            {
                a_Context.sendBroadcastToService(new Intent(ACTION_ENABLE_AUTO_SYNC).putExtra(PARAM_AUTOSYNC, a_AutoSync).putExtra(PARAM_SYNCABLE, a_Syncable));
            }
        }

        // preferences
        public static void setPreference(Context a_Context, string a_PreferenceName, object a_PreferenceValue)
        {
            // Sends without waiting for a reply. The value goes as an untyped object, so readers
            // such as getPreference get back whatever type the service returns and must convert it
            // themselves.
            a_Context.sendBroadcastToService(new Intent(ACTION_SET_PREFERENCE).putExtra(PARAM_PREFERENCE_NAME, a_PreferenceName).putExtra(PARAM_PREFERENCE_VALUE, a_PreferenceValue));
        }

        /// <summary>
        /// Generic form of the typed preference readers. It returns the raw object from the reply,
        /// or a_DefaultValue when the reply carries none, and leaves conversion to the caller, as
        /// enableSyncable does.
        /// </summary>
        public static object getPreference(Context a_Context, string a_PreferenceName, object a_DefaultValue)
        {
            // call the service
            Intent i = new Intent(ACTION_GET_PREFERENCE).putExtra(PARAM_PREFERENCE_NAME, a_PreferenceName).putExtra(PARAM_PREFERENCE_DEFAULT_VALUE, a_DefaultValue);
            Intent ret = new Intent(ACTION_GET_PREFERENCE);
            a_Context.SendAndReceiveBroadcast(i, ret);
            return ret.getExtra(PARAM_PREFERENCE_VALUE, a_DefaultValue);
        }

        public static void resetSchedule(Context a_Context, bool a_FirstTime)
        {
            // The request action is ACTION_SET_SCHEDULE, carrying a_FirstTime under
            // PARAM_FIRST_TIME.
            a_Context.sendBroadcastToService(new Intent(ACTION_SET_SCHEDULE).putExtra(PARAM_FIRST_TIME, a_FirstTime));
         }

        public static void resetScheduleSettings(Context a_Context)
        {
            a_Context.sendBroadcastToService(new Intent(ACTION_RESET_SCHEDULE_SETTINGS));
        }

        public static void setScheduleOnOff(Context a_Context, bool a_Enabled)
        {
            // The on/off flag travels under PARAM_ON_OFF, and no reply is awaited.
            a_Context.sendBroadcastToService(new Intent(ACTION_SET_ONOFF_SCHEDULE).putExtra(PARAM_ON_OFF, a_Enabled));
        }
        #endregion



        #region History Management

        public static void cleanHistory(Context a_Context)
        {
            // Sends ACTION_CLEAN_SYNC_HISTORY with no extras and waits for no reply.
            a_Context.sendBroadcastToService(new Intent(ACTION_CLEAN_SYNC_HISTORY));
        }

        /// <summary>
        /// The caller supplies a_OutIntent, which SendAndReceiveBroadcast fills with the entry for
        /// a_id. The int returned is whatever that call reports, and the caller can then read the
        /// SYNC_HISTORY_ keys from a_OutIntent.
        /// </summary>
        public static int getSyncHistory(Context a_Context, Intent a_OutIntent, int a_id)
        {
            Intent inIntent = new Intent(ACTION_GET_SYNC_HISTORY).putExtra(SYNC_HISTORY_ID, a_id);
            return a_Context.SendAndReceiveBroadcast(inIntent, a_OutIntent);
        }

        /// <summary>
        /// Works like getSyncHistory but without an id, and the action of a_OutIntent is left as
        /// the caller set it.
        /// </summary>
        public static int getSyncHistoryDates(Context a_Context, Intent a_OutIntent)
        {
            Intent inIntent = new Intent(ACTION_GET_SYNC_HISTORY_DATES);
            return a_Context.SendAndReceiveBroadcast(inIntent, a_OutIntent);
        }



        #endregion

        #region SyncAccount management
        public static int getSyncAccount(Context a_Context, Intent a_OutIntent)
        {
            // The caller's reply intent gets ACTION_GET_SYNC_ACCOUNT as its action before the
            // exchange, so any action it had is overwritten.
            a_OutIntent.setAction(SyncCoreServices.ACTION_GET_SYNC_ACCOUNT);
            Intent inIntent = new Intent(ACTION_GET_SYNC_ACCOUNT);
            return a_Context.SendAndReceiveBroadcast(inIntent, a_OutIntent);
        }

        /// <summary>
        /// a_InIntent is sent as the request unchanged, so it must carry its own action and account
        /// extras. The reply goes into a local intent that is then dropped, and only the int status
        /// reaches the caller.
        /// </summary>
        public static int setSyncAccount(Context a_Context, Intent a_InIntent)
        {
            Intent outIntent = new Intent(ACTION_SET_SYNC_ACCOUNT);
            return a_Context.SendAndReceiveBroadcast(a_InIntent, outIntent);
        }
        #endregion

        #region Sim Management
        /// <summary>
        /// The SIM requests below are sent without extras and without waiting for a reply, and none
        /// of them returns a value to the caller.
        /// </summary>
        public static void resetSimNumber(Context a_Context)
        {
            a_Context.sendBroadcastToService(new Intent(ACTION_RESET_SIM_NUMBER));
        }
        public static void resetSimSwap(Context a_Context)
        {
            a_Context.sendBroadcastToService(new Intent(ACTION_RESET_SIM_SWAP));
        }
        public static void getSimSwap(Context a_Context)
        {
            a_Context.sendBroadcastToService(new Intent(ACTION_CHECK_SIM_SWAP));
        }
        public static void getSimMCC(Context a_Context)
        {
            a_Context.sendBroadcastToService(new Intent(ACTION_GET_SIM_MCC)); 
        }
        public static void getSimMccMnc(Context a_Context)
        {
            a_Context.sendBroadcastToService(new Intent(ACTION_GET_SIM_MCC_AND_MNC));
        }



        #endregion

        /// <summary>
        /// Puts the three strings under PARAM_DIGEST, PARAM_HEADER and PARAM_BODY on an
        /// ACTION_SYNC_INCOMING_MESSAGE intent and sends it without waiting for a reply.
        /// </summary>
        public static void syncIncomingMobileNetworkMessage(Context a_Context, string a_digest, string a_header, string a_body)
        {
            a_Context.sendBroadcastToService(new Intent(ACTION_SYNC_INCOMING_MESSAGE)
                                            .putExtra(PARAM_DIGEST, a_digest)
                                            .putExtra(PARAM_HEADER, a_header)
                                            .putExtra(PARAM_BODY, a_body));
        }
    }


}
