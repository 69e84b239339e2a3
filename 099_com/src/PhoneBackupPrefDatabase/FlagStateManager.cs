/*
 * Stores and reads the sync engine's flag values as text preferences through SyncLauncher. Each
 * setter writes its number as decimal text, and each getter parses it back. Every getter starts
 * from a fallback constant defined here and returns it unchanged when the read or the parse
 * throws. Every setter logs its exception and drops it, so callers never see a failure and must
 * compare returned values against these constants. The SAN mode list and the SAN database-name
 * list share one text format: each entry is followed by SAN_INFO_SEPARATOR, written by the update
 * methods and split apart by the matching getters. load, add and update hand a whole FlagState to
 * that model's own load and set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.tortatra.phonebackupprefdatabase.model;
using Logging;
using SyncEngineWrapper;
using System.Text.RegularExpressions;

namespace PhoneBackupPrefDatabase
{
    public class FlagStateManager
    {
        /// <summary>
        /// Prefix for every log line from this class; each catch block appends the method name and
        /// the exception text after it.
        /// </summary>
        private const string TAG = "FlagStateManager - ";

        /// <summary>
        /// Values stored under START_SYNC_BACKGROUNDAGENT; getStartSyncBackgroundAgent falls back
        /// to the NO value when the preference can't be read or parsed.
        /// </summary>
        public const int START_SYNC_BACKGROUNDAGENT_NO = 0;
        public const int START_SYNC_BACKGROUNDAGENT_YES = 1;

        /// <summary>
        /// Values stored under SCHEDULE_MODE_HAS_CHANGED; the getter passes the literal "0" as its
        /// default, which equals the NO value.
        /// </summary>
        public const int SCHEDULE_MODE_HAS_CHANGED_NO = 0;
        public const int SCHEDULE_MODE_HAS_CHANGED_YES = 1;

        /// <summary>
        /// Values stored under SYNC_BACKGROUNDAGENT_SOURCE, with NONE as the fallback of
        /// getSyncBackgroundAgentSource.
        /// </summary>
        public const int SYNC_BACKGROUNDAGNENT_SOURCE_NONE = 0;
        public const int SYNC_BACKGROUNDAGNENT_SOURCE_SCHEDULE = 1;
        public const int SYNC_BACKGROUNDAGNENT_SOURCE_SAN = 2;

        /// <summary>
        /// Values stored under SYNC_SUSPEND_STATE, with NONE as the fallback of
        /// getSyncSuspendState.
        /// </summary>
        public const int SYNC_SUSPEND_NONE = 0;
        public const int SYNC_SUSPEND_SUSPENDING = 1;
        public const int SYNC_SUSPEND_SUSPENDED = 2;

        /// <summary>
        /// Fallback of getTileCount, returned whenever the stored text is not a parsable integer.
        /// </summary>
        public const int DEFAULT_TILE_COUNT = 0;

        /// <summary>
        /// Fallback of getContactStoreRevisionNumber. It is used both as the default handed to
        /// GetPreference and as the value kept if conversion throws, and it is 1 rather than 0.
        /// </summary>
        public const ulong DEFAULT_CONTACT_STORE_REVISION_NUMBER = 1;

        public const int ACCOUNT_CREATED_NO = 0;
        public const int ACCOUNT_CREATED_YES = 1;

        /// <summary>
        /// Appended after every SAN list entry on write and used as the Regex.Split pattern on
        /// read. It contains no regex metacharacters, so it matches literally; any replacement must
        /// stay literal or be escaped. An entry that itself contains this text would be read back
        /// as two entries.
        /// </summary>
        public const string SAN_INFO_SEPARATOR = ";/;";

        /// <summary>
        /// Load FlagState.
        /// </summary>
        /// <returns>model</returns>
        public static FlagState load()
        {
            // Created before the try, so a non-null instance is returned even when FlagState.load
            // throws; in that case the caller gets whatever state the model holds at that point.
            FlagState flagState = new FlagState();
            try
            {
                flagState.load();
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "load : Failed writing to log file: " + e.StackTrace);
            }
            return flagState;
        }

        /// <summary>
        /// Add FlagState.
        /// </summary>
        /// <param name="a_flagState">a_FlagState</param>
        public static void add(FlagState a_flagState)
        {
            try
            {
                // Persistence is delegated to the model's static set; an exception is logged and
                // dropped, so the caller can't tell whether the write happened.
                FlagState.set(a_flagState);
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "add : Failed writing to log file: " + e.Message);
            }
        }

        public static void update(FlagState a_flagState)
        {
            try
            {
                // Same call as add: both end in FlagState.set, so there is no separate
                // insert-versus-update path here.
                FlagState.set(a_flagState);
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "add : Failed writing to log file: " + e.Message);
            }
        }

        /// <summary>
        /// Update Flag State : StartSyncBackgroundAgent property in preference manager
        /// </summary>
        /// <param name="a_StartSyncBackgroundAgent"></param>
        public static void updateStartSyncBackgroundAgent(int a_StartSyncBackgroundAgent)
        {
            try
            {
                // The integer is stored as decimal text, e.g. 1 becomes "1", which is the form
                // getStartSyncBackgroundAgent parses back.
                SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.START_SYNC_BACKGROUNDAGENT, Convert.ToString(a_StartSyncBackgroundAgent));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateStartSyncBackgroundAgent : Failed writing to log file: " + e.Message);
            }
        }

        /// <summary>
        /// Get Start Sync Background Agent
        /// </summary>
        /// <returns>StartSyncBackgroundAgent</returns>
        public static int getStartSyncBackgroundAgent()
        {
            // Kept when GetPreference or int.Parse throws, e.g. on non-numeric stored text.
            int StartSyncBackgroundAgent = START_SYNC_BACKGROUNDAGENT_NO;
            try
            {
                // The default handed to GetPreference is the text of
                // START_SYNC_BACKGROUNDAGENT_NO, so an absent value read as that default yields
                // the same 0 as a failed parse.
                StartSyncBackgroundAgent = int.Parse(SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.START_SYNC_BACKGROUNDAGENT, System.Convert.ToString(START_SYNC_BACKGROUNDAGENT_NO)));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getStartSyncBackgroundAgent : Failed writing to log file: " + e.Message);
            }
            return StartSyncBackgroundAgent;
        }

        /// <summary>
        /// Update Flag State : SyncBackgroundAgentSource property in preference manager
        /// </summary>
        /// <param name="a_SyncBackgroundAgentSource"></param>
        public static void updateSyncBackgroundAgentSource(int a_SyncBackgroundAgentSource)
        {
            try
            {
                // No range check is made: any integer is written as given, not only the
                // SYNC_BACKGROUNDAGNENT_SOURCE constants.
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.SYNC_BACKGROUNDAGENT_SOURCE, Convert.ToString(a_SyncBackgroundAgentSource));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateSyncBackgroundAgentSource : Failed writing to log file: " + e.Message);
            }
        }

        /// <summary>
        /// Get Sync Background Agent Source
        /// </summary>
        /// <returns>SyncBackgroundAgentSource</returns>
        public static int getSyncBackgroundAgentSource()
        {
            int SyncBackgroundAgentSource = SYNC_BACKGROUNDAGNENT_SOURCE_NONE;
            try
            {
                // Whatever integer was last stored comes back as is, so callers may see values
                // outside NONE, SCHEDULE and SAN.
                SyncBackgroundAgentSource = int.Parse(SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.SYNC_BACKGROUNDAGENT_SOURCE, System.Convert.ToString(SYNC_BACKGROUNDAGNENT_SOURCE_NONE)));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getSyncBackgroundAgentSource : Failed writing to log file: " + e.Message);
            }
            return SyncBackgroundAgentSource;
        }

        /// <summary>
        /// Update Flag State : SyncSuspendState property in preference manager
        /// </summary>
        /// <param name="a_SyncSuspendState"></param>
        public static void updateSyncSuspendState(int a_SyncSuspendState)
        {
            try
            {
                // No range check is made, so getSyncSuspendState can return values other than the
                // SYNC_SUSPEND constants 0 to 2.
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.SYNC_SUSPEND_STATE, Convert.ToString(a_SyncSuspendState));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateSyncSuspendState : Failed writing to log file: " + e.Message);
            }
        }

        /// <summary>
        /// Get Sync Suspend State
        /// </summary>
        /// <returns>SyncSuspendState</returns>
        public static int getSyncSuspendState()
        {
            int SyncSuspendState = SYNC_SUSPEND_NONE;
            try
            {
                SyncSuspendState = int.Parse(SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.SYNC_SUSPEND_STATE, System.Convert.ToString(SYNC_SUSPEND_NONE)));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getSyncSuspendState : Failed writing to log file: " + e.Message);
            }
            return SyncSuspendState;
        }

        /// <summary>
        /// Update Flag State: tileCount property in preference manager
        /// </summary>
        /// <param name="a_tileCount"></param>
        public static void updateTileCount(int a_tileCount)
        {
            try
            {
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.TILE_COUNT, Convert.ToString(a_tileCount));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateTileCount : Failed writing to log file: " + e.Message);
            }
        }

        /// <summary>
        /// Get tileCount property in preference manager
        /// </summary>
        /// <returns>tileCount</returns>
        public static int getTileCount()
        {
            int tileCount = DEFAULT_TILE_COUNT;
            try
            {
                // Unlike most getters, this one hands GetPreference an empty-string default. If
                // that string comes back, int.Parse throws FormatException, and the catch logs an
                // error and leaves DEFAULT_TILE_COUNT.
                tileCount = int.Parse(SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.TILE_COUNT, ""));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getTileCount : Failed writing to log file: " + e.Message);
            }
            return tileCount;
        }

        /// <summary>
        /// Update contactStoreRevisionNumber property in preference manager
        /// </summary>
        /// <param name="a_contactStoreRevisionNumber"></param>
        public static void updateContactStoreRevisionNumber(ulong a_contactStoreRevisionNumber)
        {
            try
            {
                // The ulong is written as decimal text so that Convert.ToUInt64 in the getter
                // reads it back without loss; e.g. 18446744073709551615 round-trips exactly.
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.CONTACTSTORE_REVISION_NUMBER, Convert.ToString(a_contactStoreRevisionNumber));

            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateContactStoreRevisionNumber : Failed writing to log file: " + e.Message);
            }
        }

        /// <summary>
        /// Get contactStoreRevisionNumber property in preference manager
        /// </summary>
        /// <returns>contactStoreRevisionNumber</returns>
        public static ulong getContactStoreRevisionNumber()
        {
            ulong contactStoreRevisionNumber = DEFAULT_CONTACT_STORE_REVISION_NUMBER;

            try
            {
                // Convert.ToUInt64 throws on negative or non-numeric text, which leaves the
                // fallback of 1.
                contactStoreRevisionNumber = Convert.ToUInt64(SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.CONTACTSTORE_REVISION_NUMBER, Convert.ToString(DEFAULT_CONTACT_STORE_REVISION_NUMBER)));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getContactStoreRevisionNumber : Failed writing to log file: " + e.Message);
            }

            return contactStoreRevisionNumber;
        }


        /// <summary>
        /// Update flagState scheduleModeHasChanged property in preference manager
        /// </summary>
        /// <param name="a_scheduleModeHasChanged"></param>
        public static void updateScheduleModeHasChanged(int a_scheduleModeHasChanged)
        {
            try
            {
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.SCHEDULE_MODE_HAS_CHANGED, Convert.ToString(a_scheduleModeHasChanged));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateScheduleModeHasChanged : Failed writing to log file: " + e.Message);
            }
        }

        /// <summary>
        /// Get scheduleModeHasChanged property in preference manager
        /// </summary>
        /// <returns>scheduleModeHasChanged</returns>
        public static int getScheduleModeHasChanged()
        {
            int scheduleModeHasChanged = SCHEDULE_MODE_HAS_CHANGED_NO;
            try
            {
                // The literal "0" default equals SCHEDULE_MODE_HAS_CHANGED_NO.
                scheduleModeHasChanged = int.Parse(SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.SCHEDULE_MODE_HAS_CHANGED, "0"));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getScheduleModeHasChanged : Failed writing to log file: " + e.Message);
            }
            return scheduleModeHasChanged;
        }

        /// <summary>
        /// Update sync status property in preference manager
        /// </summary>
        /// <param name="a_syncStatus"></param>
        public static void updateSyncStatus(int a_syncStatus)
        {
            try
            {
                // The sync status is stored as a plain integer; this class defines no constants
                // for it, and getSyncStatus falls back to 0.
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.GET_SYNC_STATUS, Convert.ToString(a_syncStatus));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateScheduleModeHasChanged : Failed writing to log file: " + e.Message);
            }
        }

        public static int getSyncStatus()
        {
            int a_syncStatus = 0;
            try
            {
                // An unparsable stored value, or a failing read, gives 0.
                a_syncStatus = int.Parse(SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.GET_SYNC_STATUS, "0"));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getScheduleModeHasChanged : Failed writing to log file: " + e.Message);
            }
            return a_syncStatus;
        }

        /// <summary>
        /// Update SAN sync modes property in preference manager
        /// </summary>
        /// <param name="a_sanSyncModes"></param>
        public static void updateSanSyncModes(int[] a_sanSyncModes)
        {
            try
            {
                // Each mode is written followed by the separator, including the last one, e.g. {3,
                // 5} becomes "3;/;5;/;". An empty array stores an empty string.
                string mySanSyncModes = "";
                // A null array throws here; the catch logs it and SetPreference is never called,
                // so the stored value stays as it was.
                foreach (int mySyncMode in a_sanSyncModes)
                {
                    mySanSyncModes += mySyncMode + SAN_INFO_SEPARATOR;
                }
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.SAN_SYNC_MODES, mySanSyncModes);
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateScheduleModeHasChanged : Failed writing to log file: " + e.Message);
            }
        }

        public static int[] getSanSyncModes()
        {
            // Returned only if the outer block throws, e.g. when Regex.Split gets a null string. A
            // successful read replaces it, so callers can tell a failed read ({-1}) from an empty
            // list (length 0).
            int[] mySanSyncModes = new int[] { -1 };
            string mySanSyncModesStr = "";
            try
            {
                mySanSyncModesStr = SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.SAN_SYNC_MODES, "");
                // Iterate on all sync modes
                string[] mySanSyncModesTab = Regex.Split(mySanSyncModesStr, SAN_INFO_SEPARATOR);
                // Collects only positive modes. The trailing empty piece left by the final
                // separator is dropped, as is any zero, negative, non-numeric or out-of-range
                // entry. Example: "3;/;5;/;" splits into "3", "5" and "", giving {3, 5}.
                System.Collections.Generic.List<int> mySanSyncModesList = new System.Collections.Generic.List<int>();
                for (int i = 0; i < mySanSyncModesTab.Length; i++)
                {
                    int mySyncMode = 0;

                    try
                    {
                        // Convert.ToInt16 limits each entry to Int16 range; larger text throws
                        // OverflowException, the empty catch keeps 0, and the positive check then
                        // skips the entry.
                        mySyncMode = System.Convert.ToInt16(mySanSyncModesTab[i]);
                    }
                    catch (Exception) { }

                    if (mySyncMode > 0)
                        mySanSyncModesList.Add(mySyncMode);
                }
                mySanSyncModes = mySanSyncModesList.ToArray();
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getScheduleModeHasChanged : Failed writing to log file: " + e.Message);
            }
            return mySanSyncModes;
        }

        /// <summary>
        /// Update SAN databases names property in preference manager
        /// </summary>
        /// <param name="a_sanDatabasesNames"></param>
        public static void updateSanDatabasesNames(string[] a_sanDatabasesNames)
        {
            try
            {
                // Every name is followed by the separator, e.g. {"a", "b"} becomes "a;/;b;/;".
                string mySanDatabasesNames = "";
                foreach (string mySanDatabaseName in a_sanDatabasesNames)
                {
                    mySanDatabasesNames += mySanDatabaseName + SAN_INFO_SEPARATOR;
                }
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.SAN_DATABASES_NAMES, mySanDatabasesNames);
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateScheduleModeHasChanged : Failed writing to log file: " + e.Message);
            }
        }

        public static string[] getSanDatabasesNames()
        {
            // Returned only when the outer block throws; otherwise the split result replaces it.
            string[] mySanDatabasesNames = new string[] { "" };
            string mySanDatabasesNamesStr = "";
            try
            {
                // No filtering is done on read, so the trailing separator leaves an empty last
                // element: "a;/;b;/;" comes back as {"a", "b", ""}, and an empty stored string
                // gives {""}.
                mySanDatabasesNamesStr = SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.SAN_DATABASES_NAMES, "");
                // Iterate on all databases entities names
                mySanDatabasesNames = Regex.Split(mySanDatabasesNamesStr, SAN_INFO_SEPARATOR);
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getScheduleModeHasChanged : Failed writing to log file: " + e.Message);
            }
            return mySanDatabasesNames;
        }
    }
}
