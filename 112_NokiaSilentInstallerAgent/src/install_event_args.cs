using System;
using Windows.Management.Deployment;

namespace Nokia.SilentInstaller.Agent
{
    /// <summary>
    /// Delegate for install status event
    /// </summary>
    /// <param name="sender">Sender of event.</param>
    /// <param name="e">Installation event argument.</param>
    public delegate void InstallEventHandler(object sender, InstallEventArgs e);

    /// <summary>
    /// Delegate for Install progress event
    /// </summary>
    /// <param name="sender">Sender of event.</param>
    /// <param name="e">Installation event argument.</param>
    public delegate void InstallEventprogressHandler(object sender, InstallEventArgs e);

    /// <summary>
    /// Contains the arguments for the install event
    /// </summary>
    public partial class InstallEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the InstallEventArgs class.
        /// </summary>
        /// <param name="info">installInfo object</param>
        public InstallEventArgs(PreloadApplicationInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            this.PreloadApplicationInfo = info;
        }

        /// <summary>
        /// Gets or sets the Install info
        /// </summary>
        public PreloadApplicationInfo PreloadApplicationInfo { get; set; }

        /// <summary>
        /// This is kept separately from PreloadApplicationInfo.InstallState and is not synchronized
        /// with it.
        /// </summary>
        public PackageInstallState PackageInstallState { get; set; }
    }
}
