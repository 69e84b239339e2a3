using System;

namespace com.tortatra.utils
{
    /// <summary>
    ///  Logger dedicated to the sync database.
    /// </summary>
    public interface ISyncDBLogger
    {
        /// <summary>
        /// Log a debug message in the log file.
        /// </summary>
        void logD(String a_Text);

        /// <summary>
        /// Log a debug message in the log file, with an exception..
        /// </summary>
        void logD(String a_Text, Exception a_Throwable);

        /// <summary>
        /// Log an error message to the error file.
        /// </summary>
        void logE(String a_Text);

        /// <summary>
        /// Log an error message to the error file, with an exception.
        /// </summary>
        void logE(String a_Text, Exception a_Throwable);

        /// <summary>
        /// Log an warning message to the debug file.
        /// </summary>
        void logW(String a_Text);
        /// <summary>
        /// These flags report whether debug or trace logging is switched on, so callers can skip
        /// building costly messages.
        /// </summary>
        bool DebugMode { get; }
        bool TraceMode { get; }
    }
}
