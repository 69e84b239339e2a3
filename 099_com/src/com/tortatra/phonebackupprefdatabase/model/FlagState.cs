/*
 * Keeps the sync flags as an in-memory copy of values that SyncLauncher's preference store holds
 * as strings under PreferenceManagerKeys keys. load reads each key and either converts it to the
 * property's numeric type or keeps it as text. The static set writes a given instance back,
 * turning numbers into strings. The properties only store values, so changes stay local until set
 * is called. Because set rewrites all ten keys from the instance, changing one flag without
 * disturbing the others requires calling load first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using SyncEngineWrapper;

namespace com.tortatra.phonebackupprefdatabase.model
{
    public class FlagState
    {
        /// <summary>
        /// Each field backs one property below and starts at zero or null until load or a caller
        /// fills it.
        /// </summary>
        private int _startSyncBackgroundAgent; 
        private int _syncBackgroundAgentSource;
        /// <summary>
        /// Kept as ulong, so load rejects a stored negative or non-numeric revision string with an
        /// exception instead of wrapping it.
        /// </summary>
        private ulong _contactStoreRevisionNumber;
        private int _syncSuspendState;
        private int _tileCount;
        private int _scheduleModeHasChanged;
        private int _syncStatus;
        private int _accountCreated;
        /// <summary>
        /// The two string fields are copied to and from the preference store as-is, without
        /// parsing.
        /// </summary>
        private string _sanSyncModes;
        private string _sanDatabasesNames;

        #region Getter/Setter

        public int StartSyncBackgroundAgent
        {
            get
            {
                return _startSyncBackgroundAgent;
            }
            set
            {
                // The inequality check only skips a redundant assignment; there is no change
                // event, so every property behaves as a plain field.
                if (_startSyncBackgroundAgent != value)
                {
                    _startSyncBackgroundAgent = value;
                }
            }
        }

        public int SyncBackgroundAgentSource
        {
            get
            {
                return _syncBackgroundAgentSource;
            }
            set
            {
                if (_syncBackgroundAgentSource != value)
                {
                    _syncBackgroundAgentSource = value;
                }
            }
        }

        public ulong ContactStoreRevisionNumber
        {
            get
            {
                return _contactStoreRevisionNumber;
            }
            set
            {
                if (_contactStoreRevisionNumber != value)
                {
                    _contactStoreRevisionNumber = value;
                }
            }
        }

        public int SyncSuspendState
        {
            get
            {
                return _syncSuspendState;
            }
            set
            {
                if (_syncSuspendState != value)
                {
                    _syncSuspendState = value;
                }
            }
        }

        public int TileCount
        {
            get
            {
                return _tileCount;
            }
            set
            {
                if (_tileCount != value)
                {
                    _tileCount = value;
                }
            }
        }

        public int ScheduleModeHasChanged
        {
            get
            {
                return _scheduleModeHasChanged;
            }
            set
            {
                if (_scheduleModeHasChanged != value)
                {
                    _scheduleModeHasChanged = value;
                }
            }
        }

        public int SyncStatus
        {
            get
            {
                return _syncStatus;
            }
            set
            {
                if (_syncStatus != value)
                {
                    _syncStatus = value;
                }
            }
        }

        public int AccountCreated
        {
            get
            {
                return _accountCreated;
            }
            set
            {
                if (_accountCreated != value)
                {
                    _accountCreated = value;
                }
            }
        }

        public string SanSyncModes
        {
            get
            {
                return _sanSyncModes;
            }
            set
            {
                if (_sanSyncModes != value)
                {
                    _sanSyncModes = value;
                }
            }
        }

        public string SanDatabasesNames
        {
            get
            {
                return _sanDatabasesNames;
            }
            set
            {
                if (_sanDatabasesNames != value)
                {
                    _sanDatabasesNames = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Each call asks SyncLauncher for one key, passing a textual default as the second
        /// argument, and parses the result; for example, a stored "3" under TILE_COUNT gives
        /// TileCount 3. Convert throws FormatException on non-numeric text and OverflowException
        /// when the number exceeds the type. If a line throws, properties assigned on earlier lines
        /// keep their new values.
        /// </summary>
        public void load()
        {
            StartSyncBackgroundAgent = Convert.ToInt32(SyncLauncher.GetPreference(PreferenceManagerKeys.START_SYNCBGAGENT, "0"));
            SyncBackgroundAgentSource = Convert.ToInt32(SyncLauncher.GetPreference(PreferenceManagerKeys.START_BG_CONTACTS, "0"));
            // This key alone passes "1" rather than "0", so the revision number becomes 1 when
            // that text is what comes back.
            ContactStoreRevisionNumber = Convert.ToUInt64(SyncLauncher.GetPreference(PreferenceManagerKeys.CONTACT_STORE_REVISION_NUMBER, "1"));
            SyncSuspendState = Convert.ToInt32(SyncLauncher.GetPreference(PreferenceManagerKeys.SYNC_SUSPEND, "0"));
            TileCount = Convert.ToInt32(SyncLauncher.GetPreference(PreferenceManagerKeys.TILE_COUNT, "0"));
            ScheduleModeHasChanged = Convert.ToInt32(SyncLauncher.GetPreference(PreferenceManagerKeys.SCHEDULE_MODE_HAS_CHANGED, "0"));
            SyncStatus = Convert.ToInt32(SyncLauncher.GetPreference(PreferenceManagerKeys.SYNC_STATUS, "0"));
            AccountCreated = Convert.ToInt32(SyncLauncher.GetPreference(PreferenceManagerKeys.ACCOUNT_CREATED, "0"));
            // The string keys pass an empty string as the second argument and need no conversion.
            SanSyncModes = SyncLauncher.GetPreference(PreferenceManagerKeys.SAN_SYNC_MODES, "");
            SanDatabasesNames = SyncLauncher.GetPreference(PreferenceManagerKeys.SAN_DATABASES_NAMES, "");
        }

        /// <summary>
        /// Static and takes the instance to save, writing all ten keys in the same order load reads
        /// them; numbers go through Convert.ToString, so TileCount 3 is stored as "3" and reads
        /// back as 3.
        /// </summary>
        public static void set(FlagState a_flagState)
        {
            SyncLauncher.SetPreference(PreferenceManagerKeys.START_SYNCBGAGENT, Convert.ToString(a_flagState.StartSyncBackgroundAgent));
            SyncLauncher.SetPreference(PreferenceManagerKeys.START_BG_CONTACTS, Convert.ToString(a_flagState.SyncBackgroundAgentSource));
            SyncLauncher.SetPreference(PreferenceManagerKeys.CONTACT_STORE_REVISION_NUMBER, Convert.ToString(a_flagState.ContactStoreRevisionNumber));
            SyncLauncher.SetPreference(PreferenceManagerKeys.SYNC_SUSPEND, Convert.ToString(a_flagState.SyncSuspendState));
            SyncLauncher.SetPreference(PreferenceManagerKeys.TILE_COUNT, Convert.ToString(a_flagState.TileCount));
            SyncLauncher.SetPreference(PreferenceManagerKeys.SCHEDULE_MODE_HAS_CHANGED, Convert.ToString(a_flagState.ScheduleModeHasChanged));
            SyncLauncher.SetPreference(PreferenceManagerKeys.SYNC_STATUS, Convert.ToString(a_flagState.SyncStatus));
            SyncLauncher.SetPreference(PreferenceManagerKeys.ACCOUNT_CREATED, Convert.ToString(a_flagState.AccountCreated));
            // String properties are handed over unconverted, so a null left in an instance that
            // was never loaded reaches SetPreference as null.
            SyncLauncher.SetPreference(PreferenceManagerKeys.SAN_SYNC_MODES, a_flagState.SanSyncModes);
            SyncLauncher.SetPreference(PreferenceManagerKeys.SAN_DATABASES_NAMES, a_flagState.SanDatabasesNames);
        }

    }
}
