/*
 * Supplies the install managers with registry key paths, value names and a few settable settings,
 * and declares event argument types. Most string properties return fixed literals used as registry
 * keys or value names. The auto-properties, such as DefaultProvXMlLocation and
 * CopyProvxmlFilesSubDirName, are set by whoever creates the provider and read later, for example
 * when the firmware update manager builds and deletes its provxml folders. InstallManagerEventArgs
 * carries the manager that an event concerns.
 */
namespace Nokia.SilentInstaller.Agent
{
    /// <summary>
    /// Class which provides data to the installer manager classes.
    /// </summary>
    public sealed class InstallDataProvider
    {
        #region Properties
        /// <summary>
        /// Unlike the fixed names around it, this one is settable and starts as null.
        /// </summary>
        public string AppsInstallCompleted { get; set; }
        public string BootCounter
        {
            get { return "BootCounter"; }
        }

        public string CanLaunchToast
        {
            get { return "CanLaunchToast"; }
        }

        /// <summary>
        /// Gets or sets the default location of the provxml files.
        /// </summary>
        public string DefaultProvXMlLocation { get; set; }

        /// <summary>
        /// Static, unlike most values here, so it is read through the type; as a verbatim string,
        /// its doubled backslashes stay in the path.
        /// </summary>
        public static string DeviceTargetingInfo = @"System\\Platform\\DeviceTargetingInfo";

        public string Installed
        {
            get { return "Installed"; }
        }

        public string InstallEndTime
        {
            get { return "InstallEndTime"; }
        }

        public string InstallStartTime
        {
            get { return "InstallStartTime"; }
        }

        public string InstanceId
        {
            get { return "InstanceId"; }
        }

        public string MinParallelInstallationCount
        {
            get { return "MinParallelInstallationCount"; }
        }

        public string MultivariantMVPackagePathsRootKey
        {
            get { return @"Software\OEM"; }
        }

        public string MultivariantRootKey
        {
            get { return @"Software\OEM\Nokia\MultiVariant"; }
        }

        public string MVPackagePaths
        {
            get { return "MVPackagePaths"; }
        }

        public string OfferId
        {
            get { return "OfferId"; }
        }


        /// <summary>
        /// The value name is "LabelID", which differs in case from the property name.
        /// </summary>
        public string LabelId
        {
            get { return "LabelID"; }
        }

        public string PhoneFirmwareRevision
        {
            get { return "PhoneFirmwareRevision"; }
        }

        public static string PhoneMobileOperatorName = "PhoneMobileOperatorName";
        
        /// <summary>
        /// Progress maps to the registry value name Status, not Progress.
        /// </summary>
        public string Progress
        {
            get { return "Status"; }
        }

        public string ProvxmlPathInRegistry { get; set; }

        /// <summary>
        /// Gets or sets XmlPrefix which is used for separating the provxml files.
        /// </summary>
        public string SettingsProvXMLPrefix { get; set; }

        /// <summary>
        /// Gets or sets the root registry path of silent installer.
        /// </summary>
        public string SilentInstallerRootRegistryPath { get; set; }

        public string SystemPlatformVariantTargetinginfo
        {
            get { return @"SYSTEM\\Platform\\DeviceTargetingInfo"; }
        }

        public string NokiaVariantTargetinginfo
        {
            get { return @"Software\\OEM\\Nokia\\Variant"; }
        }

        public string TotalAppCount
        {
            get { return "TotalAppCount"; }
        }

        /// <summary>
        /// Gets or sets a boolean verifying whether to use predetermined values path
        /// </summary>
        public bool UsePreDeterminedPath { get; set; }

       


        public string Warmboot
        {
            get { return "Warmboot"; }
        }

        public string WorkCompletedForSession
        {
            get { return "WorkCompletedForSession"; }
        }

        public string SIAgentRoot
        {
            // ProcessMvPackagePaths reads ApplicationGuids under this key to get extra app GUIDs.
            get { return @"SOFTWARE\OEM\Nokia\SIAgent"; }
        }

        /// <summary>
        /// This is only a value name; the firmware update manager keeps its own PackagePaths
        /// property of provxml paths under the same name.
        /// </summary>
        public string PackagePaths
        {
            get { return "PackagePaths"; }
        }

        /// <summary>
        /// Has no default; ProcessMvPackagePaths appends it to the OEM public root and passes it to
        /// the toolkit copy, so it must be set before that runs.
        /// </summary>
        public string CopyProvxmlFilesSubDirName { get; set; }

        public string ApplicationGuids
        {
            // The value under SIAgentRoot holds a comma-separated GUID list whose entries may omit
            // their braces.
            get { return "ApplicationGuids"; }
        }
 
        #endregion
    }



    #region Events Objects

    public partial class InstallEventArgs : System.EventArgs
    {
        // The field and constructor are those of install_event_args.cs, the other half of this class.

        #region Properties

        public PreloadApplicationInfo ApplicationInfo
        {
            get { return PreloadApplicationInfo; }
        }

        #endregion
    }

    public class InstallManagerEventArgs : System.EventArgs
    {
        #region Declarations
        /// <summary>
        /// Set once in the constructor and never changed; a null argument is stored as given.
        /// </summary>
        private readonly InstallManager _installManager;
        #endregion

        #region Constructor
        public InstallManagerEventArgs(InstallManager info)
        {
            _installManager = info;
        }
        #endregion

        #region Properties

        public InstallManager InstallationManager
        {
            get { return _installManager; }
        }

        #endregion
    }

    #endregion
}
