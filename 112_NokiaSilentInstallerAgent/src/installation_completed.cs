using System;

namespace Nokia.SilentInstaller.Agent
{
    /// <summary>
    /// Installation completed handler.
    /// </summary>
    public delegate void InstallationCompleted(object sender, EventArgs e);
}
