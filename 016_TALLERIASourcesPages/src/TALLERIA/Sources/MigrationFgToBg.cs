namespace TALLERIA.Sources
{
    using com.tortatra.basis;
    using com.tortatra.phonebackupClient;

    /// <summary>
    /// Moves an upgraded client from the foreground-only version to the one whose backups run in
    /// the background agent: it records the new version and registers the agent's tasks.
    /// </summary>
    public class MigrationFgToBg
    {
        private readonly IPhonebackupClient mClient;
        private readonly IxnotiaVersion mVersion;

        public MigrationFgToBg(IPhonebackupClient a_Client, App a_App)
        {
            mClient = a_Client;
            mVersion = new IxnotiaVersion(a_Client, a_App);
        }

        /// <summary>True when a version was saved before and it is older than this one.</summary>
        public bool isUpgradeVersion()
        {
            int saved = mVersion.getSavedIxnotiaVersion();
            return saved != 0 && saved < mVersion.getIntIxnotiaVersion();
        }

        /// <summary>True when the saved version is one that the engine's configuration can upgrade from.</summary>
        public bool isMigrationValid()
        {
            return mVersion.getSavedIxnotiaVersion() >= mVersion.getVersionInconfigurationParameter();
        }

        public void migrate()
        {
            mVersion.saveVersion();
            ((PhonebackupClient)mClient).StartPeriodicAgent();
        }
    }
}
