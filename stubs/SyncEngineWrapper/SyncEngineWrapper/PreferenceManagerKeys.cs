// Stands in for the native sync engine's SyncEngineWrapper.PreferenceManagerKeys: the engine's preference
// names (0 is no key). A preference that the managed code writes and reads under two names is one key:
// the agent reads the app's first-launch flag, backup mode ("backupmode": 1 manual, 6 daily) and SIM
// number under their Config* names.
namespace SyncEngineWrapper
{
    public enum PreferenceManagerKeys
    {
        FIRST_LAUNCH = 1,
        ConfigUpgradeFlag = FIRST_LAUNCH,
        TC_ACCEPTED,
        ENGINE_BACKUP_MODE,
        ConfigSyncMode = ENGINE_BACKUP_MODE,
        DEVICE_UNIQUE_ID,
        DEVICE_NAME,
        ENGINE_SUBSCRIBER_NUMBER,
        FORCE_SLOW_SYNC,
        DEBUG_MENU_ACTIVATED,
        CPT_SUSPEND_BA,
        DO_CHANGE_AUTO_SYNC,
        BackgroundAgentCounterMaxSlices,
        MarkedToResetMode,
        PhoneNumber,
        ConfigIMSI = PhoneNumber,
        START_SYNC_BACKGROUNDAGENT,
        START_SYNCBGAGENT = START_SYNC_BACKGROUNDAGENT,
        SYNC_BACKGROUNDAGENT_SOURCE,
        START_BG_CONTACTS = SYNC_BACKGROUNDAGENT_SOURCE,
        SYNC_SUSPEND_STATE,
        SYNC_SUSPEND = SYNC_SUSPEND_STATE,
        TILE_COUNT,
        CONTACTSTORE_REVISION_NUMBER,
        CONTACT_STORE_REVISION_NUMBER = CONTACTSTORE_REVISION_NUMBER,
        SCHEDULE_MODE_HAS_CHANGED,
        GET_SYNC_STATUS,
        SYNC_STATUS = GET_SYNC_STATUS,
        SAN_SYNC_MODES,
        SAN_DATABASES_NAMES,
        ACCOUNT_CREATED,
        AUTO_SYNC_MODE,
        AUTO_SYNC_DAY_OF_MONTH,
        AUTO_SYNC_DAY_OF_WEEK,
        SCHEDULE_MIN_HOUR,
        SCHEDULE_MAX_HOUR,
        SCHEDULE_HOUR,
        SCHEDULE_MINUTE,
        SCHEDULE_TIME,
        STOP_IF_NO_CHANGE,
        STOP_IF_NOCHANGE = STOP_IF_NO_CHANGE,
        SYNC_LOGIN,
        SYNC_PASSWORD,
        SYNC_URL,
        SYNC_URL_WIFI
    }
}
