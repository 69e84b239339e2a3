// Stands in for the native sync engine's SyncEngineWrapper.PreferenceManagerBackupModes: the values of the
// app's "backupmode" (1 off, 6 daily backup while not roaming).
namespace SyncEngineWrapper
{
    public enum PreferenceManagerBackupModes
    {
        BackupModeManual = 1,
        BackupModeAutoWithoutRoaming = 6
    }
}
