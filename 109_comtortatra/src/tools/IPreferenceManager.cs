namespace com.tortatra.tools
{
    /// <summary>
    /// Holds only the names and codes of saved settings. The string values are the stored keys, so
    /// changing a literal, even its spelling or case, leaves values saved under the old key unread.
    /// Const values are copied into callers at build time, so every user must be rebuilt after a
    /// change.
    /// </summary>
    public class IPreferenceManager
    {
        #region CONSTANTS

        /// <summary>
        /// These three are static fields, not const, so they are read at run time and any code can
        /// reassign them.
        /// </summary>
        public static string PREFS_SRV_NAME = "SRVSettings";
        public static string PREFS_SRV_SIM_NUMBER = "SimNumber";

        // Preferences Settings
        public static string PREFS_NAME = "Settings";

        /// <summary>
        /// String for prefUISettings file
        /// </summary>
        public const string PREFS_UI_NAME = "UISettings";

        /// <summary>
        /// Key to activate re-sync during the day
        /// </summary>
        public const string PREFS_UI_SYNC_ONCE_PER_DAY = "synconceperday";

        /// <summary>
        /// Key for Reminder - remind later time.
        /// </summary>
        public const string PREFS_REMIND_LATER_TIME = "remindlatertime";

        public const string PREFS_SIM_SWAP = "SimSwap";

        public const string PREFS_BUTTON_STATE = "buttonState";

        // Activate debug menu key
        public const string PREFS_ACTIVATE_DEBUG_MENU = "activateDebugMenu";

        /// <summary>
        /// The stored key is this literal exactly as written. Keep it unchanged or saved values are
        /// lost.
        /// </summary>
        public const string PREFS_SYNC_BACKUP_PRODUCT = "backpupproduct";

        public const string PREFS_SYNC_MAX_PHOTO_SIZE = "maxphotosize";

        public const string PREFS_SYNC_MAX_VIDEO_SIZE = "maxvideosize";

        public const string PREFS_SYNC_MAX_FILE_SIZE = "maxfilesize";

        public const string PREFS_SYNC_MEDIA_STORE_DIRECTORY = "mediastoredirectory";

        public const string PREFS_SYNC_PACKAGE_DOWNLOAD_URL = "packagedownloadurl";

        public const string PREFS_SYNC_AUTH_MSISDN = "authmsisdn";

        public const string PREFS_TRANSFERT_MODE = "transfertMode";

        public const string PREFS_PROMPT_CHANGES = "popupAfterNChanges";

        public const string PREFS_ROAMING = "roaming";

        public const string PREFS_NEW_VERSION = "newversion";

        public const string PREFS_OLD_VERSION_NB = "oldversionnumber";

        public const string PREFS_INTERRUPTED_BY = "syncinterruptedby";

        /// <summary>
        /// Key for backup mode
        /// </summary>
        public const string PREFS_BACKUP_MODE = "backupmode";

        public const string PREFS_DBS_AT_CHANGES = "dbsatchanges";

        public const string PREFS_REMINDER = "reminder";

        public const string PREFS_REMINDER_DELAY = "reminderdelay";

        /// <summary>
        /// Key for backup reporttype
        /// </summary>
        public const string PREFS_REPORT_TYPE = "reporttype";

        /// <summary>
        /// Key for backup reportfrequency
        /// </summary>
        public const string PREFS_REPORT_FREQUENCY = "reportfrequency";

        /// <summary>
        /// Key for backup reporttime
        /// </summary>
        public const string PREFS_REPORT_TIME = "reporttime";

        /// <summary>
        /// Key for backup reported hour
        /// </summary>
        public const string PREFS_REPORT_HOUR = "reporthour";

        /// <summary>
        /// Key for backup reported minute
        /// </summary>
        public const string PREFS_REPORT_MIN = "reportminute";

        public const string PREFS_SCHEDULE_HOUR = "schedulehour";

        public const string PREFS_SCHEDULE_MINUTE = "scheduleminute";

        public const string PREFS_SCHEDULE_MIN_HOUR = "scheduleminhour";

        public const string PREFS_SCHEDULE_MAX_HOUR = "schedulemaxhour";

        public const string PREFS_STOP_IF_NO_CHANGE = "stopifnochange";

        public const string PREFS_SCHEDULE_TIME = "scheduletime";

        /// <summary>
        /// Old and new day-of-week and day-of-month settings live under separate keys, so writing
        /// one never updates the other.
        /// </summary>
        public const string PREFS_OLD_SYNC_DAYOFWEEK = "autosyncdayofweek";

        public const string PREFS_SYNC_DAYOFWEEK = "autonewsyncdayofweek";

        public const string PREFS_OLD_SYNC_DAYOFMONTH = "autosyncdayofmonth";

        public const string PREFS_SYNC_DAYOFMONTH = "autonewsyncdayofmonth";

        // telling if it's the first application launch
        public const string PREFS_NEVER_LAUNCHED = "neverlaunched";

        // Last alarm set for the start of sync/backup (predefined, scheduled and duration)
        public const string PREFS_LAST_ALARM_TIME = "lastalarmtime";

        /// <summary>
        /// String for a file with settings of datatypes selected in UI
        /// for Backup/Restore
        /// </summary>
        public const string PREFS_DBS_SELECTION = "dbsselection";

        public const string PREFS_DBS_SELECTION_RESTORE = "dbsselectionrestore";

        public const string PREFS_DBS_SELECTION_AUTOSYNC = "dbsselectionautosync";

        public const string PREFS_RENEW_TOKEN = "renewtoken";

        public const string PREFS_SYNC_LAST = "synclastaction";

        // Is there a MSISDN in the MSISDNList file?
        public const string PREFS_ACCOUNT_EXIST = "accountExist";

        public const string PREFS_TC_ACCEPTED = "tcAccepted";

        public const string PREFS_PASSCODE_SENT = "passcodeSent";

        public const string PREFS_SYNC_SERVER_URL = "syncserverurl";

        public const string PREFS_SYNC_SERVER_URL_WIFI = "syncserverurlwifi";

        public const string PREFS_BASE_INSTANT_UPLOAD_DATE = "baseinstantuploaddate";

        public const string PREFS_LAST_INSTANT_UPLOAD_DATE = "lastinstantuploaddate";

        public const string PREFS_LOCK_ACTIVATED = "lockactivated";

        public const string PREFS_WIPE_ACTIVATED = "wipeactivated";

        public const string PREFS_PHONE_LOCKED = "phonelocked";

        public const string PREFS_LOCATE_ACTIVATED = "locateactivated";

        public const string PREFS_MAX_HISTORY = "maxhistory";

        public const string PREFS_CPT_SUSPEND_BA = "cptsuspendba";

        // Terms and condition
        public const string PREFS_TERMS_AND_CONDITIONS = "TermsAndConditions";

        // TermsAndConditions = false (not accepted)
        public const int PREFS_TERMS_AND_CONDITIONS_FALSE = 0;

        // TermsAndConditions = TRUE (accepted)
        public const int PREFS_TERMS_AND_CONDITIONS_TRUE = 1;

        // Force slow sync : forces the details replacement after a soft reset or when
        // the software version is changed
        public const string PREFS_FORCE_SLOW_SYNC = "forceslowsync";

        /// <summary>
        /// Slow sync is likewise an int flag, with 0 meaning off and 1 meaning on.
        /// </summary>
        public const int PREFS_FORCE_SLOW_SYNC_FALSE = 0;

        public const int PREFS_FORCE_SLOW_SYNC_TRUE = 1;

        // Log WBXML packets to external file
        public const string PREFS_LOG_WBXML_PACKETS = "logWbxmlPackets";

        // Display message box tile
        public const string PREFS_DISPLAY_MESSAGEBOX_TILE = "displaymessageboxtile";

        /// <summary>
        /// Tile display uses the same 0 or 1 int convention.
        /// </summary>
        public const int PREFS_DISPLAY_MESSAGEBOX_TILE_FALSE = 0;

        public const int PREFS_DISPLAY_MESSAGEBOX_TILE_TRUE = 1;

        // Client version
        public const string PREFS_CLIENT_VERSION = "clientVersion";

        // SRV variables

        /// <summary>
        ///  AppStatus read from server
        /// </summary>
        public const string PREFS_SRV_READ_APPSTATUS = "ReadAppStatus";

        /// <summary>
        /// Service Manager AppStatus
        /// </summary>
        public const string PREFS_SRV_APP_STATUS = "AppStatus";

        /// <summary>
        /// Key to the number of retries done when offline
        /// </summary>
        public const string PREFS_SRV_RETRY_COUNT = "retrycount";

        /// <summary>
        /// Key for the number of maximum retries
        /// </summary>
        public const string PREFS_SRV_RETRY_TIME = "retrytime";

        /// <summary>
        /// Key for datatypes that are in progress
        /// </summary>
        public const string PREFS_SRV_RETRY_DBS = "retrydbs";

        /// <summary>
        /// Key for the modes in progress
        /// </summary>
        public const string PREFS_SRV_RETRY_MODES = "retrymodes";

        /// <summary>
        /// The identifier and the stored key differ. The key "lastautosyncdate" is what is actually
        /// persisted.
        /// </summary>
        public const string PREFS_SRV_LAST_SYNCRETRY_DATE = "lastautosyncdate";


        // wifi deactivated flag
        public const string PREFS_WIFI_DEACTIVATED = "wifideactivated";

        public const string PREFS_LAST_TUMB_REFRESH = "lastthumbrefresh";


        public const string PREFS_LAST_SMS_SYNC_FAILED = "lastsmssyncfailed";

        // vox ws account locked
        public const string PREFS_VOXWS_ACCOUNT_LOCKED = "voxwsaccountlocked";

        // vox ws account locked time
        public const string PREFS_VOXWS_ACCOUNT_LOCKED_TIME = "voxwsaccountlockedtime";

        // vox ws account locked attempt
        public const string PREFS_VOXWS_ACCOUNT_LOCKED_ATTEMPT = "voxwsaccountlockedattempt";

        // flag to force display error during a sync operation
        public const string PREFS_NETWORK_ERROR_FLAG = "networkerrorflag";

        public const string PREFS_HTTP_PACKET_COUNTER = "httppacketcounter";

        // Adaptor sync credentials
        public const string PREFS_SYNCADAPTER_SYNC_LOGIN = "syncadaptersynclogin";

        public const string PREFS_SYNCADAPTER_SYNC_PASSWORD = "syncadaptersyncpassword";

        /// <summary>
        /// Preference Name for the last action sync or backup for recall
        /// the View to be performed in the History.
        /// </summary>
        public const string PREFS_LAST_SYNC = "preflastsync";

        /// <summary>
        /// Param for video datatype type in the preferences for
        /// "PREFS_LAST_SYNC"
        /// </summary>
        public const string PARAM_LAST_VIDEO_SYNC = "video";

        /// <summary>
        /// Param for photo data type in the preferences PREFS_LAST_SYNC
        /// </summary>
        public const string PARAM_LAST_PHOTO_SYNC = "photo";

        #region General constants

        /// <summary>
        /// Frequency codes are stored as ints. 0 means no repeat.
        /// </summary>
        public const int FREQUENCY_NONE = 0;
        public const int FREQUENCY_ONCE_PER_DAY = 1;

        // new installation or update
        public const string PREFS_FIRST_LAUNCH = "firstLaunch";

        #endregion

        #region Constants for Reminder

        /// <summary>
        /// Key for Reminder - frequency delay in hours.
        /// </summary>
        public const string PREFS_REMINDER_FREQUENCY = "reminderfrequency";

        #endregion

        // Change auto Sync
        public const string PREFS_DO_CHANGE_AUTO_SYNC = "DoChangeAutoSync";

        #region Constants for Reactivation

        /// <summary>
        /// Key for Reactivation - Is TC validated?
        /// </summary>
        public const string PREFS_TERMS_VALIDATED = "termsValidation";

        /// <summary>
        /// Key for Reactivation - Auth attempts number.
        /// </summary>
        public const string PREFS_AUTH_ATTEMPTS = "authattempts";

        /// <summary>
        /// Key for Reactivation - Auth lock start time.
        /// </summary>
        public const string PREFS_AUTH_LOCKSTART = "authlockstart";

        /// <summary>
        /// Key for first boot
        /// </summary>
        public const string PREFS_FIRST_BOOT = "firstboot";

        /// <summary>
        /// Key for Reactivation - Is sync interrupted?
        /// </summary>
        public const string PREFS_SYNC_INTERRUPTED = "syncinterrupted";

        // hasMediaDb
        public const string PREFS_SYNC_HAS_MEDIA_DB = "syncHasMediaDb";

        // SiteMinder
        public const string PREFS_SITEMINDER_ENABLED = "siteminderenabled";

        // Device compliance
        public const string PREFS_DEVICE_COMPLIANCE_CHECKED = "devicecompliancechecked";

        // Timeline etag
        public const string PREFS_TIMELINE_ETAG = "TimelineEtag";

        // Remember credentials
        public const string PREFS_REMEMBER_CREDENTIAL = "remembercredential";

        public const string PREFS_MAXAUTH_ATTEMPTS = "MaxAuthAttempts";


        // user exists on server
        public const string PREFS_USER_EXISTS = "userExists";

        // last date of Refresh accounts
        public const string PREFS_LAST_REFRESH_ACCOUNTS = "lastrefreshaccount";

        // name of the local database core database
        public const string PREFS_COREDB_NAME = "coredb";

        //Reactivation label etc.
        public const string PREFS_DONOTREMIND = "doNotRemind";

        #endregion Constants for Reactivation

        /// <summary>
        /// Integers for backup and restore modes
        /// </summary>
        public const int PREFS_INTERRUPTED_BY_NO_ONE = 0;

        public const int PREFS_INTERRUPTED_BY_USER = 1;

        public const int PREFS_INTERRUPTED_BY_ENGINE = 2;

        /// <summary>
        /// Backup mode codes run from 1 to 6. No code here is defined for 0, so readers must handle
        /// a missing or zero value themselves.
        /// </summary>
        public const int PREFS_BACKUP_MODE_MANUAL = 1;

        /// <summary>
        /// Integers for automatic backup periods
        /// </summary>
        public const int PREFS_BACKUP_MODE_HOURLY = 2;

        /// <summary>
        /// Integers for automatic backup periods
        /// </summary>
        public const int PREFS_BACKUP_MODE_DAILY = 3;

        /// <summary>
        /// Integers for automatic backup periods
        /// </summary>
        public const int PREFS_BACKUP_MODE_WEEKLY = 4;

        /// <summary>
        /// Integers for automatic backup periods
        /// </summary>
        public const int PREFS_BACKUP_MODE_MONTHLY = 5;

        /// <summary>
        /// Integer for the backup mode : it is based on changes
        /// </summary>
        public const int PREFS_BACKUP_MODE_AT_CHANGES = 6;

        #region Constants for reminder (sms, mail, flashy, etc.)

        // Only one stimulation at a time can be triggered. The error with a higher
        // id will overwrite lower id errors. This allows the reception of one stimulation,
        // even after all of them have been shown.

        public const int PREFS_STIMULATION_NONE = 0;

        public const int PREFS_STIMULATION_NEVER_USED = 1;

        public const int PREFS_STIMULATION_NON_USAGE = 2;

        public const int PREFS_STIMULATION_USER_INACTIVITY = 3;

        #endregion Constants for reminder (sms, mail, flashy, etc.)

        #region Auto-sync day of week

        // Notes : SUNDAY(0), MONDAY(1), TUESDAY(2), WEDNESDAY(3), THURSDAY(4), FRIDAY(5), SATURDAY(6)
        public const int PREFS_AUTOSYNC_DAY_MONDAY = 1;

        public const int PREFS_AUTOSYNC_DAY_TUESDAY = 2;

        public const int PREFS_AUTOSYNC_DAY_WEDNESDAY = 3;

        public const int PREFS_AUTOSYNC_DAY_THURSDAY = 4;

        public const int PREFS_AUTOSYNC_DAY_FRIDAY = 5;

        public const int PREFS_AUTOSYNC_DAY_SATURDAY = 6;

        public const int PREFS_AUTOSYNC_DAY_SUNDAY = 0;

        #endregion Constants for Auto-sync day

        /// <summary>
        /// Key for unicity field
        /// </summary>
        public const string PREFS_DEVICE_UNIQUEID = "deviceUniqueId";

        /// <summary>
        /// Key for device name field
        /// </summary>
        public const string PREFS_DEVICE_NAME = "deviceName";

        // backupFlag.xml content
        /// <summary>
        /// Constants for synchronization
        /// </summary>
        public const int PREFS_INTERRUPT_NONE = 0;

        public const int PREFS_INTERRUPT_SYNC = 1;

        #endregion CONSTANTS


        //BEGIN OF SIM DETECTION

        /// <summary>
        /// Key for MCC detection field
        /// </summary>
        public const string PREFS_SIM_MCC = "simmcc";

        /// <summary>
        /// Constants for SIM card MCC detection
        /// </summary>
        public const int SIM_MCC_UNKNOWN = 0;

        public const int SIM_MCC_FR = 1;

        public const int SIM_MCC_UK = 2;

        public const int SIM_MCC_ES = 3;

        public const int SIM_MCC_OTHER = 4;

        //END OF SIM DETECTION

        //ROAMING

        public const string SYNC_ROAMING = "SyncRoaming";

        public const string ROAMING_POPUP_VALIDATED = "RoamingPopupValidated";

        public const string ROAMING_POPUP_DONT_PROMPT = "RoamingPopupDontPrompt";

        public const string USE_DATACONNECT_WIFIOFF = "UseDataConnectWhenWifiOff";

        public const string SYNC_CONTACT_ROAMING = "SyncContactWhenRoaming";

        public const string SYNC_STATUS_ROAMING = "SyncStatusWhenRoaming";

        public const string STOP_SYNC_BATTERY_LOW = "StopSyncWhenBatteryLow";

        //END OF ROAMING

        //import contacts

        /// <summary>
        /// navite android
        /// </summary>
        public const string PREFS_CONTACT_IMPORT_NAME = "ContactImportManagerSettings";

        /// <summary>
        /// key for process status field
        /// </summary>
        public const string SETTINGS_PROCESS_STATUS = "ContactImportManagerProcessStatus";

        /// <summary>
        /// key for invisible for sync field
        /// </summary>
        public const string SETTINGS_INVISIBLE_FOR_SYNC = "ContactImportManagerInvisibleForSync";

        public const string LASTSYNC_NB_CONTACT = "LastSyncNbContact";

        // last sync data    
        /// <summary>
        /// Key to store the end date of the previous sync
        /// </summary>
        public const string LASTSYNC_DATE = "LastSyncDate";

        public const string LASTSYNC_LAUNCHED_DATE = "LastSyncLaunchedDate";

        //END of import contacts

        //BEGIN OF SERVICE MANAGER

        public const string PREFS_WEB_SERVICE_MSSIDN = "WebServiceMsisdn";

        /// <summary>
        /// Key for the auto transfert mode
        /// </summary>
        public const string PREFS_TRANSFER_MODE_AUTO = "TransferModeAuto";

        /// <summary>
        /// ALL is 0, so a reader that defaults a missing value to 0 allows every network rather
        /// than Wi-Fi only.
        /// </summary>
        public const int TRANSFER_MODE_ALL = 0;

        public const int TRANSFER_MODE_WIFI_ONLY = 1;

        //END OF SERVICE MANAGER

        //BEGIN OF Calendar Sync

        public const string PREFS_SYNCADAPTER_CALENDAR = "CalendarSyncAdapter";

        public const string PREFS_SYNCADAPTER_CALENDAR_ID = "CalendarId";

        public const string PREFS_SYNCADAPTER_CALENDAR_NAME = "CalendarName";

        public const string PREFS_SYNCADAPTER_CALENDAR_FIELD1 = "CalendarField1";

        public const string PREFS_SYNCADAPTER_CALENDAR_FIELD2 = "CalendarField2";

        //END OF Calendar Sync  

        public IPreferenceManager()
        {
            // nothing to do
        }
    }
}
