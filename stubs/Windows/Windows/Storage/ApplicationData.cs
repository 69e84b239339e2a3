// Stand-in for the phone's Windows.Storage.ApplicationData (Windows Runtime): the app's data folders
// as real folders under the app's data root (see AppDataLocation), and its settings.
namespace Windows.Storage
{
    public sealed class ApplicationData
    {
        private static readonly ApplicationData CurrentData = new ApplicationData();
        private readonly ApplicationDataContainer _localSettings = new ApplicationDataContainer("Local");

        private ApplicationData()
        {
        }

        public static ApplicationData Current
        {
            get { return CurrentData; }
        }

        public StorageFolder LocalFolder
        {
            get { return AppDataLocation.Folder("Local"); }
        }

        public StorageFolder RoamingFolder
        {
            get { return AppDataLocation.Folder("Roaming"); }
        }

        public StorageFolder TemporaryFolder
        {
            get { return AppDataLocation.Folder("Temp"); }
        }

        // Settings are kept for the run of the program.
        public ApplicationDataContainer LocalSettings
        {
            get { return _localSettings; }
        }
    }
}
