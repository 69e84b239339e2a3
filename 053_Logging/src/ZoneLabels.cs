namespace Logging
{
    /// <summary>
    /// Simple labels to include in the log output to mark the type of message that has been logged.
    /// </summary>
	public static class ZoneLabels
	{
        /// <summary>
        /// The label for a zone that has logged an error, this would appear in the output log and is a user friendly descriptor of the type of message.
        /// </summary>
	    public const string Error = "ERROR";

        /// <summary>
        /// The label for a zone that has logged a warning.
        /// </summary>
        public const string Warning = "WARNING";

        /// <summary>
        /// The label for a zone that has logged a info.
        /// </summary>
        public const string Info = "INFO";

        /// <summary>
        /// The label for a zone that has logged a performance metric.
        /// </summary>
        public const string Perf = "PERF";

        /// <summary>
        /// The label for a zone that has logged a trace.
        /// </summary>
        public const string Trace = "TRACE";

        /// <summary>
        /// The label for a zone that has logged a test message.
        /// </summary>
        public const string Test = "TEST";

        /// <summary>
        /// The label for a zone that has logged a information.
        /// </summary>
        public const string Verbose = "VERBOSE";
	}
}
