using System;
using com.tortatra.service.sync;
using Logging;

namespace com.tortatra.basis
{
    /// <summary>
    /// Maps Android-style level names onto the shared log. e goes to ERROR, d and w go to WARNING,
    /// v to TRACE and i to INFORMATION, so debug output is filtered together with warnings.
    /// </summary>
    public class Log : com.tortatra.utils.BSyncDBLogger
    {
        /// <summary>Log tag of the services.</summary>
        public const string PHONEBACKUP_SRV = Context.LOG_TAG_SRV;

        /// <summary>
        /// Error message.
        /// </summary>
        /// <param name="a_Text">The message to be logged.</param>
        public static void e(string a_Text)
        {
            // Single-text forms pass an empty second text, so the entry always has two parts.
            e(a_Text, "");
        }

        /// <summary>
        /// Error message.
        /// </summary>
        /// <param name="a_Text1">The message to be logged.</param>
        /// <param name="a_Text2">Additional text to be logged.</param>
        public static void e(string a_Text1, string a_Text2)
        {
            LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, a_Text1, a_Text2);
        }

        /// <summary>
        /// Error message.
        /// </summary>
        /// <param name="a_Exception">The message to be logged.</param>
        public static void e(Exception a_Exception)
        {
            // Exception forms log the message, a newline, then the stack trace. A null exception
            // throws NullReferenceException, and nothing is logged.
            e(a_Exception.Message + "\n" + a_Exception.StackTrace);
        }

        /// <summary>
        /// Error message.
        /// </summary>
        /// <param name="a_Text">The message to be logged.</param>
        /// <param name="a_Exception">Additional text to be logged.</param>
        public static void e(string a_Text, Exception a_Exception)
        {
            e(a_Text, a_Exception.Message + "\n" + a_Exception.StackTrace);
        }

        public static void e(string a_Text1, string a_Text2, Exception a_Exception)
        {
            // Three-part forms join the first two texts with a space and put the exception text in
            // the second slot.
            e(a_Text1 + " " + a_Text2, a_Exception.Message + "\n" + a_Exception.StackTrace);
        }

        /// <summary>
        /// Long-name aliases that only forward to e, d or i.
        /// </summary>
        public static void error(string a_Text1, string a_Text2, Exception a_Exception)
        {
            e(a_Text1, a_Text2, a_Exception);
        }


        /// <summary>
        /// Debug message
        /// </summary>
        /// <param name="a_Text">The message to be logged.</param>
        public static void d(string a_Text)
        {
            d(a_Text, "");
        }

        /// <summary>
        /// Debug message
        /// </summary>
        /// <param name="a_Text1">The message to be logged.</param>
        /// <param name="a_Text2">Additional text to be logged.</param>
        public static void d(string a_Text1, string a_Text2)
        {
            LoggingHelper.LogMessage(ZONE_TYPE.ZONE_WARNING, a_Text1, a_Text2);
        }

        public static void d(string a_Text1, string a_Text2, Exception a_Exception)
        {
            d(a_Text1 + " " + a_Text2, a_Exception.Message + "\n" + a_Exception.StackTrace);
        }

        public static void debug(string a_Text1, string a_Text2)
        {
            d(a_Text1, a_Text2);
        }

        public static void d(Exception a_Exception)
        {
            d(a_Exception.Message + "\n" + a_Exception.StackTrace);
        }


        public static void w(string a_Text1, string a_Text2)
        {
            LoggingHelper.LogMessage(ZONE_TYPE.ZONE_WARNING, a_Text1, a_Text2);
        }

        public static void w(string a_Text1, string a_Text2, Exception a_Exception)
        {
            w(a_Text1 + " " + a_Text2, a_Exception.Message + "\n" + a_Exception.StackTrace);
        }

        /// <summary>
        /// Verbose message
        /// </summary>
        /// <param name="a_Text1">The message to be logged.</param>
        /// <param name="a_Text2">Additional text to be logged.</param>
        public static void v(string a_Text1, string a_Text2)
        {
            LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, a_Text1, a_Text2);
        }

        /// <summary>
        /// Verbose message
        /// </summary>
        /// <param name="a_Text1">The message to be logged.</param>
        /// <param name="a_Text2">Additional text to be logged.</param>
        /// <param name="a_Exception">The exception done.</param>
        public static void v(string a_Text1, string a_Text2, Exception a_Exception)
        {
            v(a_Text1 + " " + a_Text2, a_Exception.Message + "\n" + a_Exception.StackTrace);
        }

        /// <summary>
        /// Info message
        /// </summary>
        /// <param name="a_Text1">The message to be logged.</param>
        /// <param name="a_Text2">Additional text to be logged.</param>
        public static void i(string a_Text1, string a_Text2)
        {
            LoggingHelper.LogMessage(ZONE_TYPE.ZONE_INFO, a_Text1, a_Text2);
        }

        /// <summary>
        /// Info message
        /// </summary>
        /// <param name="a_Text1">The message to be logged.</param>
        /// <param name="a_Text2">Additional text to be logged.</param>
        /// <param name="a_Exception">The exception done.</param>
        public static void info(string a_Text1, string a_Text2, Exception a_Exception)
        {
            // Logs at INFORMATION even though an exception is passed.
            i(a_Text1 + " " + a_Text2, a_Exception.Message + "\n" + a_Exception.StackTrace);
        }
    }
}
