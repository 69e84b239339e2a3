using System;
using System.Collections.Generic;
using System.Linq;
using Cysarex.Mobile.Analytics.Utils;

namespace Cysarex.Mobile.Analytics
{
    //Create event arguments 
    public class WTLogEventArgs : EventArgs
    {
        private string _msg;
        private WTLogLevel _logLevel;

        public WTLogEventArgs(string messageData, WTLogLevel logLevel)
        {
            _msg = messageData;
            _logLevel = logLevel;
        }

        public String Message
        {
            get { return _msg; }
            internal set { _msg = value; }
        }
        public WTLogLevel LogLevel
        {
            get { return _logLevel; }
            internal set { _logLevel = value; }
        }
    }

    /// <summary>
    /// Messages reach only subscribers of LogMessageEvent. With no subscriber, they are formatted
    /// and then dropped.
    /// </summary>
    public static class WTLogger
    {
        static string NEWLINE = "\n";
        /// <summary>
        /// The cap includes the tag and timestamp prefix, not just the message.
        /// </summary>
        static int MAX_DEBUG_STR_LEN = 1024;
        static string _Tag = "Cysarex";
        private static WTSDKState _SDKstate = null; 
//
// SDK logging adds overhead to all SDK public calls. In addition, logging uses buffer space in
// the app.   The use of logging should be restricted to debugging.
//
        // define the event
        public static event EventHandler<WTLogEventArgs> LogMessageEvent;

        public static void setTag(String tag)
        {
            _Tag = tag;
        }

        public static void setDCConfig(WTSDKState state)
        {
            _SDKstate = state;
        }

        private static string formateOutput(String str_in, Exception exception)
        {
            if (exception == null)
            {
                return formateOutput(str_in);
            }
            return formateOutput(str_in + ":" + NEWLINE + exception.ToString() + NEWLINE);
        }

        private static string formateOutput(String str_in)
        {
            // adding the datetime to the log and then capping the SDK log entry.
            // some messages are long ( such as those with event data ) hence the
            // chops to the total log message.
            // keep in mind that we are logging from many platforems and to
            // the SDK debug log ( rendering console )  on the client device
            DateTime Now = DateTime.Now;
            var provider = System.Globalization.CultureInfo.InvariantCulture;
            // The pattern puts the day before the month and uses a 12-hour clock with no AM/PM
            // marker. The invariant culture keeps the digits stable across device locales.
            var tmpVal = _Tag + ":" + Now.ToString("yyyy-dd-MM:hh:mm:ss.fff", provider) + ":" + str_in;

            if (tmpVal.Length > MAX_DEBUG_STR_LEN)
            {
                // Remove(1023) keeps the first 1023 characters, so output is never longer than
                // 1023.
                tmpVal = tmpVal.Remove(MAX_DEBUG_STR_LEN - 1);
            }

            return tmpVal;
        }
        /// <summary>
        /// Before setDCConfig, everything logs. Afterwards, logging happens only while wt_dc_debug
        /// is true, and setDCConfig(null) turns on everything again.
        /// </summary>
        private static Boolean isLoggingOn()
        {
            
            // logging state before initalization, let's send everything we can.
            if (_SDKstate == null)
            {
                return true;
            }
            // log if we are in debug mode defined by config
            if (_SDKstate.WTConfig.wt_dc_debug == true)
            {
                return true;
            }
            return false;
        }

        // fire the event
        private static void PostString(String message, WTLogLevel logLevel)
        {
            // Copying to a local means an unsubscribe between the null check and the call cannot
            // leave a null handler.
            EventHandler<WTLogEventArgs> handler = LogMessageEvent;
            if (handler != null)
            {
                // The sender is null because the logger is static.
                handler(null, new WTLogEventArgs(message, logLevel));
            }
        }


        public static void d( String str_in, Exception e=null )
        {
            if (isLoggingOn())
            {
                PostString(formateOutput("DEBUG:" + str_in, e), WTLogLevel.DEBUG);
            }
        }

        public static void e( String str_in, Exception e=null )
        {
            if (isLoggingOn())
            {
                PostString(formateOutput("ERROR:" + str_in, e), WTLogLevel.ERROR);
            }
        }

        public static void i( String str_in, Exception e=null )
        {
            if (isLoggingOn())
            {
                PostString(formateOutput("INFO:" + str_in, e), WTLogLevel.INFO);
            }
        }

        public static void w( String str_in, Exception e=null )
        {
            if (isLoggingOn())
            {
                PostString(formateOutput("WARNING:" + str_in, e), WTLogLevel.WARNING);
            }
        }
    }
}
