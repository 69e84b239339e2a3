/*
 * Holds the application's settings as static fields and fills them from the servicefactory.xml
 * resource. The constructor calls the inherited parse, which hands each entry of the file's Main
 * section to the virtual parameter. The override here first passes the entry to the base, so the
 * shared keys are applied there, and then matches its own keys. Because the fields are static,
 * every new instance re-reads the file and overwrites the values that all code sees, while fields
 * the file does not name keep their defaults. Constants are fixed at compile time and the file
 * cannot change them.
 */
using System;
using System.Linq;

namespace com.tortatra.app
{
    /// <summary>
    /// Application configuration for Phonebackup, read from servicefactory.xml
    /// </summary>
    public class AppConfig:BAppConfig
    {
        private const String TAG = "AppConfig - ";

        // Tag to use while debugging on SYNC server
        public const string TAG_SRV = "PHONEBACKUP_SRV";
        public const string TAG_APP = "PHONEBACKUP";

        /// <summary>
        /// Static rather than const because parameter assigns it from the DebugLogLocationSdCard
        /// key, and a const could not be written at run time.
        /// </summary>
        public static bool DEBUG_LOG_LOCATION_SDCARD = false;

        /*
         *  Debug mode for no network corresponding to no HTTP requests
         */
        public const bool DEBUG_NO_NETWORK = false;

        /*
        *  Enable 3G backup and restore
        */
        public const bool DEBUG_ENABLE_FILES_3G = false;


        // Company name of the application
        public const String COMPANY_NAME                = "quavizo";

        // Product name
        public const String PRODUCT_NAME                = "phonebackup";
        
        // Software products lines
        public const String PRODUCT_LINE_SYNC            = "sync";
        public const String PRODUCT_LINE_BACKUP          = "backup";

        public const String PRODUCT_LANGUAGE             = "en";

        public const bool FONT_ENABLED = false;

        /// <summary>
        /// Result codes 10, 11 and 12, fixed at compile time and not settable from the file.
        /// </summary>
        public const int RESULT_QUIT_APP = 10;
        public const int RESULT_DECLINE_TC = 11;
        public const int RESULT_DECLINE_RESUME = 12;


        /**
         * TERMS_VALIDATION: true if application validates the end user licensing,
         * false otherwise. Configured by the key "TermsValidation" in servicefactory.xml
         */
        public static bool TERMS_VALIDATION = false;
        // Validation of terms only if France or other countries
        public static bool TERMS_VALIDATION_FR_SIMCARD = true;

        // Launch initial synchronisation (it will launch first sm or masse sync
        public static bool LAUNCH_FIRST_SYNC = false;

        // If enabled we launch sim import in main activity after calling service
        public static bool LAUNCH_SIM_IMPORT = true;

        /// <summary>
        /// Integer read from AfterNChanges with Convert.ToInt32; it stays 0 when the file has no
        /// such entry.
        /// </summary>
        public static int AFTER_N_CHANGES = 0;

        public static bool MCC_SPECIFIC_BEHAVIOUR = false;

        public static bool EDIT_SYNC_URL = false;
        public static bool EDIT_SYNC_URL_WIFI = false;
        public static bool ENABLE_SETTING_OPTION_MENU = false;
        /// <summary>
        /// Set from TreatSANAfterManualSync as a plain integer, with no check against the three
        /// codes below (1 to 3); its default 0 matches none of them.
        /// </summary>
        public static int TREAT_SAN_AFTER_MANUAL_SYNC = 0;

        public const int TREAT_SAN_AFTER_MANUAL_SYNC_NONE = 1;
        public const int TREAT_SAN_AFTER_MANUAL_SYNC_NEW_SYNC = 2;
        public const int TREAT_SAN_AFTER_MANUAL_SYNC_PROMPT = 3;

        public static String DEFAULT_EMAIL_ADDRESS_FOR_LOGS = "";

        public static bool ENABLE_COMPLETE_POPUP_NETWORK_ISSUE = false;

        public static bool DISPLAY_MULTIPLE_HISTORY = false;

        public static bool DISPLAY_COMPLETE_HISTORY = false;
        public static bool DISPLAY_HISTORY_IN_TABS = false;

        public static bool FIRST_SCHEDULE_N_1 = false;

        public static bool SELECT_DBS_FOR_AUTO_SYNC = false;

        public static bool CHECK_WIFI_AUTH_AT_LAUNCH = false;
        public static bool FIRSTUSE_ENABLE_WIFI = false;

        /// <summary>
        /// The default is 50 * 1024 * 1024 = 52,428,800. AlertFileBackupSize replaces it, and
        /// because the field is an int the file value must fit in 2,147,483,647 or Convert.ToInt32
        /// throws OverflowException.
        /// </summary>
        public static int ALERT_FILE_BACKUP_SIZE = 50 * 1024 * 1024;
        public static int ALERT_PHOTO_RESTORE_COUNT = 15;
        public static int ALERT_VIDEO_RESTORE_COUNT = 5;
        
        /// <summary>
        /// Defaults are 12 and 2, replaced by ThumbPageSize and ThumbPageCount; the file values are
        /// taken as given, including zero or negative numbers.
        /// </summary>
        public static int THUMB_PAGE_SIZE = 12;
        public static int THUMB_PAGE_COUNT = 2;

        public static bool ENABLE_BUTTON_WIFI_SETTINGS = false;

        public static bool DISPLAY_LOCK_AND_WIPE = false;

        public static String SYNC_ACCOUNT_NAME = "phonebackup";

        /// <summary>
        /// Null until the file has a SyncAccountType entry, whose text is then stored unchanged.
        /// </summary>
        public static String SYNC_ACCOUNT_TYPE = null;


        // Minimal password length
        public static int PASSWORD_MINIMAL_LENGTH = 8;


        /// <summary>
        /// Reading happens in the constructor, so the settings come from the file only after an
        /// instance has been created; any exception raised while reading the resource escapes the
        /// constructor.
        /// </summary>
        public AppConfig()
        {
            parse("servicefactory.xml");
        }

        //-------------------------------------------
        /// <summary>
        /// Sets the application parameter of the given name
        /// </summary>
        /// <param name="a_Name"></param>
        /// <param name="a_Value"></param>
        public override void parameter(String a_Name, String a_Value)
        {
            // From BAppConfig class parameters
            base.parameter(a_Name, a_Value);

            // Each test upper-cases both names, so file keys match in any letter case:
            // termsvalidation and TERMSVALIDATION both set TERMS_VALIDATION. The chain stops at
            // the first match, and names matched by none of the tests are ignored here after the
            // base has already been offered them.
            if (a_Name.ToUpper().Equals("TermsValidation".ToUpper()))
            {
                // Convert.ToBoolean accepts only true or false, in any letter case and with
                // surrounding white space, and returns false for null. For anything else, such as
                // 1 or yes, it throws FormatException, which escapes parse.
                TERMS_VALIDATION = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("TermsValidationForFRSim".ToUpper()))
            {
                TERMS_VALIDATION_FR_SIMCARD = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("LaunchFirstSync".ToUpper()))
            {
                LAUNCH_FIRST_SYNC = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("LaunchSimImport".ToUpper()))
            {
                LAUNCH_SIM_IMPORT = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("MccSpecificBehaviour".ToUpper()))
            {
                MCC_SPECIFIC_BEHAVIOUR = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("AfterNChanges".ToUpper()))
            {
                // Convert.ToInt32 gives 0 for null and throws FormatException on non-numeric text
                // and OverflowException outside the int range.
                AFTER_N_CHANGES = System.Convert.ToInt32(a_Value);
            }
            else if (a_Name.ToUpper().Equals("EditSyncUrl".ToUpper()))
            {
                EDIT_SYNC_URL = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("EditSyncUrlWifi".ToUpper()))
            {
                EDIT_SYNC_URL_WIFI = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("EnableSettingsOptionMenu".ToUpper()))
            {
                ENABLE_SETTING_OPTION_MENU = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("TreatSANAfterManualSync".ToUpper()))
            {
                TREAT_SAN_AFTER_MANUAL_SYNC = System.Convert.ToInt32(a_Value);
            }
            else if (a_Name.ToUpper().Equals("DefaultEmailAddressForLogs".ToUpper()))
            {
                // String settings are stored as given, with no trimming, so an empty value
                // attribute replaces the default with an empty string.
                DEFAULT_EMAIL_ADDRESS_FOR_LOGS = a_Value;
            }
            else if (a_Name.ToUpper().Equals("EnableCompletePopupNetworkIssue".ToUpper()))
            {
                ENABLE_COMPLETE_POPUP_NETWORK_ISSUE = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("EnableButtonWifiSettings".ToUpper()))
            {
                ENABLE_BUTTON_WIFI_SETTINGS = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("DisplayMultipleHistory".ToUpper()))
            {
                DISPLAY_MULTIPLE_HISTORY = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("DisplayCompleteHistory".ToUpper()))
            {
                DISPLAY_COMPLETE_HISTORY = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("DisplayHistoryInTabs".ToUpper()))
            {
                DISPLAY_HISTORY_IN_TABS = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("DelayFirstScheduleN1".ToUpper()))
            {
                // The file key DelayFirstScheduleN1 differs from the field name, so renaming the
                // field does not change which key sets it.
                FIRST_SCHEDULE_N_1 = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("SyncAccountName".ToUpper()))
            {
                SYNC_ACCOUNT_NAME = a_Value;
            }
            else if (a_Name.ToUpper().Equals("SyncAccountType".ToUpper()))
            {
                SYNC_ACCOUNT_TYPE = a_Value;
            }
            else if (a_Name.ToUpper().Equals("SelectDbsForAutoSync".ToUpper()))
            {
                SELECT_DBS_FOR_AUTO_SYNC = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("CheckWifiAuthAtLaunch".ToUpper()))
            {
                CHECK_WIFI_AUTH_AT_LAUNCH = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("FirstUseEnableWifi".ToUpper()))
            {
                FIRSTUSE_ENABLE_WIFI = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("AlertFileBackupSize".ToUpper()))
            {
                ALERT_FILE_BACKUP_SIZE = System.Convert.ToInt32(a_Value);
            }
            else if (a_Name.ToUpper().Equals("AlertPhotoRestoreCount".ToUpper()))
            {
                ALERT_PHOTO_RESTORE_COUNT = System.Convert.ToInt32(a_Value);
            }
            else if (a_Name.ToUpper().Equals("AlertVideoRestoreCount".ToUpper()))
            {
                ALERT_VIDEO_RESTORE_COUNT = System.Convert.ToInt32(a_Value);
            }
            else if (a_Name.ToUpper().Equals("ThumbPageSize".ToUpper()))
            {
                THUMB_PAGE_SIZE = System.Convert.ToInt32(a_Value);
            }
            else if (a_Name.ToUpper().Equals("ThumbPageCount".ToUpper()))
            {
                THUMB_PAGE_COUNT = System.Convert.ToInt32(a_Value);
            }
            else if (a_Name.ToUpper().Equals("DisplayLockNWipeFunction".ToUpper()))
            {
                // Another key whose name differs from its field: DisplayLockNWipeFunction sets
                // DISPLAY_LOCK_AND_WIPE.
                DISPLAY_LOCK_AND_WIPE = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("DebugLogLocationSdCard".ToUpper()))
            {
                // A file entry can switch this setting even though it is initialized when the type
                // loads; it is the last key tested.
                DEBUG_LOG_LOCATION_SDCARD = System.Convert.ToBoolean(a_Value);
            }
        }
    }
}
