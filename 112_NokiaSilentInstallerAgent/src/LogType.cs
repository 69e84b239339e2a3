namespace Nokia.SilentInstaller.Agent
{
    /// <summary>
    /// Stores log types. 
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// Information message.
        /// </summary>
        Info,

        /// <summary>
        /// Warning message.
        /// </summary>
        Warn,

        /// <summary>
        /// Error message.
        /// </summary>
        Error
    }
}
