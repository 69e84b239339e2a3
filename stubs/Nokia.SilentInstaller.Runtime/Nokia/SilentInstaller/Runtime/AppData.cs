// Stands in for the phone's native silent-installer runtime's AppData: the install state of one app,
// as the installer agent keeps it in the registry key named by the app id.
namespace Nokia.SilentInstaller.Runtime
{
    public sealed class AppData
    {
        public string Id { get; set; }

        /// <summary>0 not installed, 1 staged, 2 installed.</summary>
        public int Installed { get; set; }

        /// <summary>Percent done.</summary>
        public int Progress { get; set; }

        public string InstallStartTime { get; set; }

        public string InstallEndTime { get; set; }
    }
}
