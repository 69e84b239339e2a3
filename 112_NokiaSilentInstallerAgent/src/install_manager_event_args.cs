using System;

namespace Nokia.SilentInstaller.Agent
{
    /// <summary>
    /// Delegate for WorkCompletedEvent
    /// </summary>
    /// <param name="sender">Sender of event.</param>
    /// <param name="e">Install manager event argument.</param>
    public delegate void WorkCompletedEventHandler(object sender, InstallManagerEventArgs e);

    /// <summary>
    /// Delegate for StartDelayedInstallationEvent
    /// </summary>
    /// <param name="sender">Sender of event.</param>
    /// <param name="e">Install manager event argument.</param>
    public delegate void StartDelayedInstallationEventHandler(object sender, InstallManagerEventArgs e);
}
