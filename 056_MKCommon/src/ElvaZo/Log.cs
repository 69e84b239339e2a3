/*
 * Logging runs through one shared, static sink for the whole process: a message callback, an
 * optional end callback, a context object and a minimum level. Every configuration routine goes
 * through _MK_Log_ToFunc, and each call replaces the previous sink outright. The level helpers put
 * a tag in front of the format string and call MK_Log. MK_Log drops the message if its level is
 * below the minimum or if no callback is set. Otherwise it formats the message, adds the
 * milliseconds elapsed since the first configuration, and hands the line to the callback along
 * with the context object. Nothing is emitted until a configuration call has installed a callback.
 */
using System;
using System.IO;

namespace ElvaZo
{
    public class Log
    {
        /// <summary>
        /// Levels rise in severity, and MK_Log passes a message when its level is at or above the
        /// minimum, so a minimum of MK_LOG_L_WARN (3) lets through only WARN and ERR.
        /// </summary>
        public const uint MK_LOG_L_TRAC = 0;
        public const uint MK_LOG_L_DBG = 1;
        public const uint MK_LOG_L_INFO = 2;
        public const uint MK_LOG_L_WARN = 3;
        public const uint MK_LOG_L_ERR = 4;

        public delegate void MK_Log_MsgFunc(object aObj, uint aLev, string aMsg);

        public delegate void MK_Log_EndFunc(object aObj);

        /// <summary>
        /// Base time in Time's fixed-point form, where zero means it has not been captured yet; log
        /// timestamps are measured from this point.
        /// </summary>
        static long mBTime = 0;
        static uint mLev = MK_LOG_L_DBG;
        static MK_Log_MsgFunc mMsgFunc = null;
        static MK_Log_EndFunc mEndFunc = null;
        /// <summary>
        /// Context handed back as the first argument of each callback; file logging keeps its
        /// MK_File here.
        /// </summary>
        static object mObj = null;

        /// <summary>
        /// Installs a caller-supplied callback with no end callback; aObj comes back on every
        /// message.
        /// </summary>
        public static void MK_Log_ToFunc(MK_Log_MsgFunc aMsgFunc, object aObj, uint aMinLev)
        {
            _MK_Log_ToFunc(aMsgFunc, null, aObj, aMinLev);
        }

        static void _MK_Log_ToFunc(MK_Log_MsgFunc aMsgFunc, MK_Log_EndFunc aEndFunc, object aObj, uint aMinLev)
        {
            // The base time is captured only on the first configuration, so switching sinks later
            // keeps timestamps counting from the same origin.
            if (0 == mBTime)
            {
                mBTime = Time.MK_Time_Now();
            }

            // These four assignments overwrite the old sink wholesale, and nothing here calls the
            // old end callback.
            mLev = aMinLev;
            mMsgFunc = aMsgFunc;
            mEndFunc = aEndFunc;
            mObj = aObj;
        }

        public static void MK_Log_ToConsole(uint aMinLev)
        {
            _MK_Log_ToConsole(aMinLev);
        }

        static void _MK_Log_ToConsoleMsg(object aObj, uint aLev, string aMsg)
        {
        }

        static void _MK_Log_ToConsole(uint aMinLev)
        {
            _MK_Log_ToFunc(_MK_Log_ToConsoleMsg, null, null, aMinLev);
        }

        /// <summary>
        /// The level is ignored, and only the already timestamped text is written as one line to
        /// the MK_File passed as context.
        /// </summary>
        static void _MK_Log_FileMsg(object aObj, uint aLev, string aMsg)
        {
            MK_File lFile = (MK_File)aObj;
            lFile.MK_File_WriteLine(aMsg);
        }

        /// <summary>
        /// Closes the MK_File held in the shared mObj field.
        /// </summary>
        static void _MK_Log_FileEnd(object aObj)
        {
            MK_File lFile = (MK_File)mObj;
            lFile.MK_File_Close();
        }

        static void _MK_Log_ToFile(string aPath, uint aMinLev)
        {
            MK_File lFile = new MK_File();

            // Opens the path with FileMode.Open and write access, then installs the file writer
            // and closer with this file as context.
            lFile.MK_File_Open(aPath, FileMode.Open, FileAccess.Write);
            _MK_Log_ToFunc(_MK_Log_FileMsg, _MK_Log_FileEnd, lFile, aMinLev);
        }

        public static void MK_Log_ToFile(string aPath, uint aMinLev)
        {
            _MK_Log_ToFile(aPath, aMinLev);
        }

        static void _MK_Log_DiscardMsg(object aObj, uint aLev, string aMsg)
        {
        }

        static void _MK_Log_Discard()
        {
            // Installs a do-nothing callback at the lowest level, so every message is still
            // formatted and timestamped before being dropped.
            _MK_Log_ToFunc(_MK_Log_DiscardMsg, null, null, MK_LOG_L_TRAC);
        }

        public static void MK_Log_Discard()
        {
            _MK_Log_Discard();
        }

        #region Helper methods with args...
        public static void MK_LOGTRAC(string aFmt, params object[] aArgs)
        {
            // The tag goes into the format string itself, and " DBG: " and " ERR: " carry a
            // leading space so all five tags are six characters wide.
            const string PFX = "TRAC: ";
            string lFmt = PFX + aFmt;
            MK_Log(MK_LOG_L_TRAC, lFmt, aArgs);
        }

        public static void MK_LOGTRACIF(bool aCond, string aFmt, params object[] aArgs)
        {
            // The arguments are already evaluated by the caller, so a false condition saves only
            // the formatting and the callback.
            if (aCond)
            {
                MK_LOGTRAC(aFmt, aArgs);
            }
        }

        public static void MK_LOGDBG(string aFmt, params object[] aArgs)
        {
            const string PFX = " DBG: ";
            string lFmt = PFX + aFmt;
            MK_Log(MK_LOG_L_DBG, lFmt, aArgs);
        }

        public static void MK_LOGDBGIF(bool aCond, string aFmt, params object[] aArgs)
        {
            if (aCond)
            {
                MK_LOGDBG(aFmt, aArgs);
            }
        }

        public static void MK_LOGINFO(string aFmt, params object[] aArgs)
        {
            const string PFX = "INFO: ";
            string lFmt = PFX + aFmt;
            MK_Log(MK_LOG_L_INFO, lFmt, aArgs);
        }

        public static void MK_LOGINFOIF(bool aCond, string aFmt, params object[] aArgs)
        {
            if (aCond)
            {
                MK_LOGINFO(aFmt, aArgs);
            }
        }

        public static void MK_LOGWARN(string aFmt, params object[] aArgs)
        {
            const string PFX = "WARN: ";
            string lFmt = PFX + aFmt;
            MK_Log(MK_LOG_L_WARN, lFmt, aArgs);
        }

        public static void MK_LOGWARNIF(bool aCond, string aFmt, params object[] aArgs)
        {
            if (aCond)
            {
                MK_LOGWARN(aFmt, aArgs);
            }
        }

        public static void MK_LOGERR(string aFmt, params object[] aArgs)
        {
            const string PFX = " ERR: ";
            string lFmt = PFX + aFmt;
            MK_Log(MK_LOG_L_ERR, lFmt, aArgs);
        }

        public static void MK_LOGERRIF(bool aCond, string aFmt, params object[] aArgs)
        {
            if (aCond)
            {
                MK_LOGERR(aFmt, aArgs);
            }
        }
        #endregion

        static void MK_Log(uint aLev, string aFmt, params object[] aArgs)
        {
            if (aLev >= mLev && null != mMsgFunc)
            {
                // Elapsed time is in 32.32 fixed point and is scaled by 1000/1 without rounding to
                // whole milliseconds; 2.5 s is 0x280000000, giving 2*1000 + (0x80000000*1000 >>
                // 32) = 2500.
                long lTime = (Time.MK_Time_Now() - mBTime);
                lTime = Time.MK_Time_Scale(lTime, 1000L, 1, false);

                string lTimeStr = lTime + "";
                // String.Format treats braces in the caller's text as placeholders, so literal
                // braces must be written as {{ and }}, and an unmatched placeholder throws
                // FormatException.
                string lMessage = String.Format(aFmt, aArgs);
                // The level reaches the callback unchanged, while the text is the millisecond
                // count, one space, then the tagged message.
                mMsgFunc(mObj, aLev, lTimeStr + " " + lMessage);
            }
        }
    }
}
