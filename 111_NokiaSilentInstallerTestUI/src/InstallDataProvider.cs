namespace Nokia.SilentInstaller.TestUI
{
    /// <summary>
    /// Provides some required data for accessing the installation status.
    /// </summary>
    public class InstallDataProvider
    {
        #region Properties (2)

        /// <summary>
        /// Indicates whether the multivariant is enabled or not.
        /// </summary>
        public bool MultivariantEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// The location in the registry.
        /// </summary>
        public string SilentInstallerRootRegsz
        {
            get
            {
                // The two registry roots hold separate install sets; toggling this switches every
                // registry read that follows.
                return this.MultivariantEnabled
                    ? "SOFTWARE\\OEM\\Nokia\\SIAgent\\Multivariant"
                    : "SOFTWARE\\OEM\\Nokia\\SIAgent\\Tier3";
            }
        }

        #endregion Properties
    } // End class: InstallDataProvider
} // End namespace: Nokia.SilentInstaller.TestUI
