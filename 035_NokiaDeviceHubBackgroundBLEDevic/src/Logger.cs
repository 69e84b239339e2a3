namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>
    /// Static logger shared across the component; until LoggerInstance is set, messages are
    /// dropped.
    /// </summary>
    internal static class Logger
    {
        /// <summary>
        /// Null disables logging.
        /// </summary>
        public static Ilog LoggerInstance { get; set; }

        /// <summary>
        /// Logs info
        /// </summary>
        /// <param name="msg">message</param>
        public static void Info(string msg)
        {
            Msg("Info", msg);
        }

        /// <summary>
        /// Logs error
        /// </summary>
        /// <param name="msg">message</param>
        public static void Error(string msg)
        {
            Msg("Error", msg);
        }

        /// <summary>
        /// Logs warn
        /// </summary>
        /// <param name="msg">message</param>
        public static void Warning(string msg)
        {
            Msg("Warning", msg);
        }

        /// <summary>
        /// Produces lines such as "[Info] DetectDevices start".
        /// </summary>
        private static void Msg(string type, string msg)
        {
            if (LoggerInstance != null)
                LoggerInstance.Print("[" + type + "] " + msg);
        }
    }
}
