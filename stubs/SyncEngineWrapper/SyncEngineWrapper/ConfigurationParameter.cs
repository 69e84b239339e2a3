// Stands in for the native sync engine's SyncEngineWrapper.ConfigurationParameter: the engine's built-in
// configuration. It names no server: the sync server's address comes from the sync account (SyncLauncher).
namespace SyncEngineWrapper
{
    public static class ConfigurationParameter
    {
        /// <summary>Two-way sync of the address book, the only database this engine holds.</summary>
        public static ConfigurationDatabase[] GetDatabasesConf()
        {
            return new[] { new ConfigurationDatabase(ConfigurationDatabaseId.ADDRESSBOOK, "contacts", 200) };
        }

        public static string GetImeiPrefix() { return "IMEI:"; }

        public static string GetDevIdPrefix() { return "devid:"; }

        public static int BackgroundAgentMaxSlices() { return 3; }

        public static string GetProductLineSync() { return "PhoneBackup"; }

        /// <summary>Milliseconds an agent lets a sync run: a periodic agent has 25 s, an intensive one 10 min.</summary>
        public static long PeriodicTaskTimeout() { return 20000; }

        public static long IntensiveTaskTimeout() { return 540000; }

        public static long IncomingMessageTimeout() { return 20000; }

        public static bool LogHttpPackets() { return false; }

        public static int firstVersionBackgroundClient() { return 0; }

        public static string GetUrl() { return ""; }

        public static string GetUrlWifi() { return ""; }
    }
}
