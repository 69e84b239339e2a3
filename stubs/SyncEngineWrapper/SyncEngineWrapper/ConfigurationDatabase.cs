// Stands in for the native sync engine's SyncEngineWrapper.ConfigurationDatabase: one database the engine syncs.
namespace SyncEngineWrapper
{
    public sealed class ConfigurationDatabase
    {
        private readonly ConfigurationDatabaseId id;
        private readonly string name;
        private readonly int syncMode;

        public ConfigurationDatabase(ConfigurationDatabaseId id, string name, int syncMode)
        {
            this.id = id;
            this.name = name;
            this.syncMode = syncMode;
        }

        public ConfigurationDatabaseId GetDatabaseId() { return id; }

        public string GetDatabaseName() { return name; }

        public int GetDatabaseSyncMode() { return syncMode; }
    }
}
