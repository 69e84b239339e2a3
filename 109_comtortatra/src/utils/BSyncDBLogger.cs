/*
 * Static front for sync logging that forwards text to one ISyncDBLogger installed by init; until
 * then, or after init(null), every call does nothing. Debug output depends on the logger's
 * DebugMode and trace output on its TraceMode. The info and warn gates always pass, so those
 * checks reduce to a null check. The property setters discard their values and the getters return
 * fixed results.
 */
using System;
using System.Linq;
using System.Text;

namespace com.tortatra.utils
{
    public class BSyncDBLogger
    {
        /// <summary>
        /// Shared by all callers and replaced by each init call, so the last call wins.
        /// </summary>
        private static ISyncDBLogger mSyncDBLogger = null;

        //-----------------
        public static int LogNumber
        {
            // The value given is discarded; the getter below always returns -1.
            set
            {
                // Log number
            }
            get
            {
                return (-1);
            }
        }
        //-----------------
        public static String Login
        {
            set
            {
                // Nothing
            }
            get
            {
                // Always empty, whatever was assigned.
                return (String.Empty);
            }
        }
        //-----------------
        public static String Path
        {
            set
            {
                // Nothing
            }
        }
        //-----------------
        public static String DeviceKey
        {
            set
            {
                // Nothing
            }
        }
        //-----------------
        public static String Uri
        {
            set
            {
                // Nothing
            }
        }
        //-----------------
        public static String SessionId
        {
            set
            {
                // Nothing
            }
        }

        //-----------------
        public static String ExternalId
        {
            set
            {
                // Nothing
            }
        }
        //-----------------
        public static void init(ISyncDBLogger a_SyncDBLogger)
        {
            // Installing null turns every method back into a no-op.
            mSyncDBLogger = a_SyncDBLogger;
        }
        //-----------------
        public static void clear()
        {
            // Nothing
        }
        //-----------------
        public static void debug(String a_Text)
        {
            // Only this overload catches exceptions, so a failing logger or DebugMode getter
            // cannot reach the caller here; the other methods let such exceptions propagate.
            try
            {
                if ((mSyncDBLogger != null) && (InDebugMode))
                {
                    if (a_Text != null)
                    {
                        mSyncDBLogger.logD("SYNC - " +a_Text);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        //-----------------
        public static bool InDebugMode
        {
            get
            {
                // Both conditions are needed, and a null logger gives false without DebugMode
                // being read.
                return ((mSyncDBLogger != null) && (mSyncDBLogger.DebugMode));
            }
        }
        //-----------------
        public static bool InInfoMode
        {
            get
            {
                // Constant true, so info and warn checks depend only on whether a logger is set.
                return (true);
            }
        }
        //-----------------
        public static bool InWarnMode
        {
            get
            {
                return (true);
            }
        }


        //-----------------
        public static void debug(String a_Text, String a_Text2)
        {
            // This overload joins the two texts with no prefix and writes them at warn level
            // through logW, gated by InWarnMode rather than InDebugMode.
            if ((mSyncDBLogger != null) && (InWarnMode))
            {
                StringBuilder lTextStringBuffer = new StringBuilder();
                lTextStringBuffer.Append(a_Text);
                lTextStringBuffer.Append(a_Text2);
                mSyncDBLogger.logW(lTextStringBuffer.ToString());
            }
        }
        //-----------------
        public static void debug(Exception a_Throwable)
        {
            if ((mSyncDBLogger != null) && (InDebugMode))
            {
                if (a_Throwable != null)
                {
                    mSyncDBLogger.logD("SYNC - ", a_Throwable);
                }
            }
        }

        //-------------------
        public static void info(String a_Text)
        {
            if ((mSyncDBLogger != null) && (InInfoMode))
            {
                // Written through logD with the SYNC - prefix whenever a logger is set, regardless
                // of DebugMode.
                mSyncDBLogger.logD("SYNC - " + a_Text);
            }
        }
        //-------------------
        public static void warn(String a_Text)
        {
            if ((mSyncDBLogger != null) && (InWarnMode))
            {
                mSyncDBLogger.logW("SYNC - " + a_Text);
            }
        }


        //-------------------
        public static void warn(String a_Text, String a_Text2, Exception e)
        {
            if ((mSyncDBLogger != null) && (InWarnMode))
            {
                StringBuilder lTextStringBuffer = new StringBuilder();
                lTextStringBuffer.Append(a_Text);
                lTextStringBuffer.Append(a_Text2);
                // e is not checked, so a null exception throws NullReferenceException here.
                lTextStringBuffer.Append(e.Message);
                mSyncDBLogger.logW(lTextStringBuffer.ToString ());
            }
        }

        //-------------------
        public static void error(String a_Text)
        {
            // Error text is written whenever a logger is set, with no mode check.
            if (mSyncDBLogger != null)
            {
                mSyncDBLogger.logE("SYNC - " + a_Text);
            }
        }
        //-------------------
        public static void error(String a_Text, String a_Text2)
        {
            // Written at warn level through logW and without the prefix, although the method is
            // named error.
            if ((mSyncDBLogger != null) && (InWarnMode))
            {
                StringBuilder lTextStringBuffer = new StringBuilder();
                lTextStringBuffer.Append(a_Text);
                lTextStringBuffer.Append(a_Text2);
                mSyncDBLogger.logW(lTextStringBuffer.ToString());
            }
        }
        //-------------------
        public static void error(String a_Text, Exception a_Throwable)
        {
            // A null exception suppresses the whole message, the text included.
            if ((a_Throwable != null) && (mSyncDBLogger != null))
            {
                mSyncDBLogger.logE("SYNC - " + a_Text, a_Throwable);
            }
        }
        //-------------------
        public static void error(Exception a_Throwable)
        {
            if ((a_Throwable != null) && (mSyncDBLogger != null))
            {
                // The prefix here is SYNC with no trailing separator.
                mSyncDBLogger.logE("SYNC", a_Throwable);
            }
        }
        //-------------------
        public static void trace(String a_Text)
        {
            if (mSyncDBLogger != null)
            {
                // Gated by TraceMode, so trace output does not depend on debug mode.
                if (mSyncDBLogger.TraceMode)
                {
                    mSyncDBLogger.logD("SYNC - " + a_Text);
                }
            }
        }
    }

}
