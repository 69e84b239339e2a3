namespace Nokia.MobileDevices.Ymtf
{
    /// <summary>
    /// CLLogger enumeration values for logging the output.
    /// </summary>
    public enum CLLogLevel
    {
        /// <summary>
        /// Debug logging level.
        /// </summary>
        Debug = 0,

        /// <summary>
        /// Info logging level.
        /// </summary>
        Info = 1,

        /// <summary>
        /// Warn logging level.
        /// </summary>
        Warn = 2,

        /// <summary>
        /// Error logging level.
        /// </summary>
        Error = 3
    }
}
