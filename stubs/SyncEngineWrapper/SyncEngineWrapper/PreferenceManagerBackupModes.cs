// Stands in for the native sync engine's SyncEngineWrapper.PreferenceManagerBackupModes.
namespace SyncEngineWrapper
{
    public enum PreferenceManagerBackupModes
    {
        BackupModeManual = 0,
        BackupModeAuto = 1,
        BackupModeAutoWithoutRoaming = 2
    }
}
