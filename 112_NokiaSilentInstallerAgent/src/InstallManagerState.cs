namespace Nokia.SilentInstaller.Agent
{
    /// <summary>
    /// Stores install manager states. 
    /// </summary>
    public enum InstallManagerState
    {
        /// <summary>
        /// Work is finished, or it can proceed right away.
        /// </summary>
        READY,
        /// <summary>
        /// Waiting for an external request.
        /// </summary>
        WAITING
    }
}
