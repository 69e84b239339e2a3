using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Threading;
using Microsoft.Phone.Info;

using NativeLoggingProxy;

namespace Logging
{
    /// <summary>
    /// Enum for the Type of Zones that can be set using SetZone
    /// </summary>
    [Flags]
    public enum ZONE_TYPE
    {
        /// <summary>
        /// Used to log error messages
        /// </summary>
        ZONE_ERROR      = 0x00000001,

        /// <summary>
        /// Used to log warning messages
        /// </summary>
        ZONE_WARNING    = 0x00000002,

        /// <summary>
        /// Used to log info messages
        /// </summary>
        ZONE_INFO       = 0x00000004,

        /// <summary>
        /// Used to log performance messages
        /// </summary>
        ZONE_PERF       = 0x00000008,

        /// <summary>
        /// Used to log trace messages
        /// </summary>
        ZONE_TRACE      = 0x00000010,

        /// <summary>
        /// Used to log test messages
        /// </summary>
        ZONE_TEST       = 0x00000020,

        /// <summary>
        /// Used to log verbose messages
        /// </summary>
        ZONE_VERBOSE    = 0x00000040,

        /// <summary>
        /// Used for no logging 
        /// </summary>
        ZONE_NONE       = 0x000000000
    }

    /// <summary>
    /// Helper Class for logging
    /// </summary>
    /// <remarks>
    /// Provided for convenience, to allow lazy developers log messages from .cs files without 
    /// having to use NativeLoggingProxy from System.Runtime.InteropServices
    /// It also allows setting zones and logging for .cs files.
    /// </remarks>
	public static class LoggingHelper
	{
        #region Constants

        /// <summary>
        /// Maximum size of a log file before it is moved to the secondary log file.
        /// </summary>
        private const long LOG_FILE_MAX_SIZE = 0xf4240 / 5; // Like the old log files has a maximum size of around 200 Kbytes

        ///
        /// The primary log file            
        public const string LOG_FILENAME_1 = "DebugNew.log";

        ///
        /// The secondary log file
        public const string LOG_FILENAME_2 = "DebugOld.log";

        #endregion

        #region Private Variables

        /// <summary>
        /// Variable to hold the allowed zone states
        /// </summary>
        private static ZONE_TYPE zoneStates = ZONE_TYPE.ZONE_NONE;

        /// <summary>
        /// Controls whether the log is written to the log file.
        /// </summary>
        public static bool LogToFile = false;   

        /// <summary>
        /// Controls whether the timestamp is displayed in the log
        /// </summary>
        public static bool ShowTimestamp = true;    

        /// <summary>
        /// Controls whether the peak, current and limit memory usage is displayed in the log.
        /// </summary>
        public static bool ShowMemoryUsage = false;

        /// <summary>
        /// Controls whether the current process id and thread id is displayed in the log.
        /// </summary>
        public static bool ShowProcThreadId = true;  

        /// <summary>
        /// Controls whether the log zone is displayed in the log.
        /// </summary>
        public static bool ShowZoneLabel = true;  

        ///
        /// The isolated storage used to store the log files
        private static IsolatedStorageFile isoFile = null;      

        ///
        /// A mutex to provide thread safe access to the log file between any threads
        /// in the app as well as across processes logging to the same file
        private static Mutex logFileMutex = null;    

        ///
        /// The name of the mutex to provide cross process safe logging to disk
        private static string logFileMutexName = "PAT_LOG_MUTEX";                  

        #endregion

        #region Static Constructor

        /// <summary>
        /// Class Static Constructor
        /// <para>
        /// Registers the LogEventHandler used to log messages.
        /// </para>
        /// </summary>
        static LoggingHelper()
        {
            // Runs on first use of LoggingHelper, so native log events are dropped until some
            // member of this class has been touched.
            CNativeLoggingProxy.LogEvent += LogEvent;

            // Create a global app mutex that is reflected in all apps
            logFileMutex = new Mutex(false, logFileMutexName);
        }

        #endregion

        #region Uninitialise Logging

        /// <summary>
        /// Static function to uninitialise logging inside the Xaml, not in the constructor
        /// </summary>
        public static void Uninit()
        {
            // After this no native messages are formatted or written; nothing here subscribes
            // again, so a later call to LogMessage reaches the native proxy but never comes back.
            CNativeLoggingProxy.LogEvent -= LogEvent;
        }

        #endregion

        #region LogMessage Functions

        /// <summary>
        /// LogEvent function. The handler that receives the log events from the native library
        /// and displays them in the log as specified by the constants above
        /// All managed events pass through this function to save duplication of formatting code
        /// </summary>
        /// <param name="args">the LogEventArgs</param>
        private static void LogEvent(LogEventArgs args)
        {
            // The event's zone must be wholly inside the enabled set. ZONE_NONE is contained in
            // every set, so a message raised with ZONE_NONE always passes this check.
            if (!LoggingHelper.IsSet((ZONE_TYPE)args.Zone) )
            {
                return;
            }

            // Format the log message
            String l_CompleteText = String.Empty;

            // Timestamp
            if (ShowTimestamp == true )
            {
                // Local time is marked as UTC without conversion, so the stamp shows the phone's
                // local clock. The "hh tt" format gives a 12-hour clock, e.g. "2014-03-05 02:07:09
                // PM ".
                DateTime universalNow = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc);
                l_CompleteText += universalNow.ToString("yyyy-MM-dd hh:mm:ss tt ");
            }

            // Thread and process information
            if (ShowProcThreadId == true)
            {
                // Ids are printed as 8 hex digits, e.g. thread 1234 becomes "TID=0x000004D2".
                l_CompleteText += "(PID=0x" + args.ProcessId.ToString("X8") + " TID=0x" + args.ThreadId.ToString("X8") + ") ";
            }

            // Memory statistics
            if (ShowMemoryUsage == true)
            {
                // Perform a garbage collection to ensure stats are not biased by pending garbage collections
                GC.GetTotalMemory(true);
                // Get the current memory statistics from the system.
                Int64 peakBytes = DeviceStatus.ApplicationPeakMemoryUsage;
                // Forcing a full collection first makes this option slow, so it should stay off
                // when logging is frequent.
                Int64 currentBytes = DeviceStatus.ApplicationCurrentMemoryUsage;
                Int64 limitBytes = DeviceStatus.ApplicationMemoryUsageLimit;
                l_CompleteText += "(Current=0x" + currentBytes.ToString("X8") + " Peak=0x" + peakBytes.ToString("X8") + " Max=0x" + limitBytes.ToString("X8") + ") ";
            }

            // Zone
            if (ShowZoneLabel == true)
            {
                // For a combined zone only the most severe label is printed, e.g. error plus trace
                // prints "(ERROR) ".
                l_CompleteText += "(" + GetZoneLabel ((ZONE_TYPE)args.Zone) + ") ";
            }

            // Sender
            if (String.IsNullOrEmpty(args.Sender) == false)
            {
                l_CompleteText += "'" + args.Sender + "' ";
            }

            // Message
            l_CompleteText += args.Message;
            // Log to Debug Output
            Debug.WriteLine(l_CompleteText);

            // Log To File
            if (LoggingHelper.LogToFile)
            {
                // File logging runs on the caller's thread and waits on the shared mutex for every
                // message.
                LoggingHelper.WriteLogToFile(l_CompleteText);
            }
        }

        /// <summary>
        /// Function to log a message in a zone
        /// <para>
        /// The conditional attribute is used to exclude this function for builds without TRACE defined.
        /// </para>
        /// </summary>
        /// <param name="zone">The zone of the message</param>
        /// <param name="sender">The .cs file that the message is coming from</param>
        /// <param name="message">The message to be sent</param>
        [Conditional("TRACE")]
        public static void LogMessage(ZONE_TYPE zone, String sender, String message) => CNativeLoggingProxy.OutputLogMessage((uint)zone, sender, message);

        /// <summary>
        /// Function to log a message in a zone
        /// <para>
        /// Based on StackTrace finds the type and method that is logging.
        /// </para>
        /// <para>
        /// The conditional attribute is used to exclude this function for builds without TRACE defined.
        /// </para>
        /// </summary>
        /// <param name="message">The message to be sent</param>
        /// <param name="zone">The zone of the message</param>
        [Conditional("TRACE")]
        public static void LogMessageWithContext(String message, ZONE_TYPE zone)
        {
            try
            {
                StackTrace stackTrace = new StackTrace();
                // Frame 0 is this method, so frame 1 names the caller, e.g. "MainPage.OnLoaded()".
                // Inlining can change which frame that is.
                LogMessage(zone, stackTrace.GetFrame(1).GetMethod().ReflectedType.Name + "." + stackTrace.GetFrame(1).GetMethod().Name + "()", message);
            }
            catch (Exception ex)
            {
                // The failure is logged in the error zone first; the original message is then sent
                // with an empty sender, which the formatter leaves out.
                LogMessage(ZONE_TYPE.ZONE_ERROR, "LogMessageWithContext", "Error finding sender, logging without sender info" + ex.Message);
                LogMessage(zone, "", message);
            }
        }

        #endregion

        #region Logging Functions

        /// <summary>
        /// Function to set zone output flags
        /// </summary>
        /// <param name="zones">The types of message to be logged or not</param>
        public static void SetZone(ZONE_TYPE zones) => zoneStates = zones;

        /// <summary>
        /// Function to check whether logging is required for a particular output zone
        /// </summary>
        /// <param name="zone"></param>
        /// <returns>whether to log or not</returns>
        public static Boolean IsSet(ZONE_TYPE zone) => zoneStates.HasFlag(zone);

        /// <summary>
        /// Function to retrieve log messages based on zone
        /// </summary>
        /// <param name="zone">the zone having the message</param>
        /// <returns>the zone message</returns>
        private static String GetZoneLabel (ZONE_TYPE zone)
        {
            // The order of these checks sets which label wins when several flags are set, from
            // most to least severe.
            if (zone.HasFlag(ZONE_TYPE.ZONE_ERROR))
            {
                return ZoneLabels.Error;
            }
                
            if (zone.HasFlag(ZONE_TYPE.ZONE_WARNING))
            {
                return ZoneLabels.Warning;
            }

            if (zone.HasFlag(ZONE_TYPE.ZONE_INFO))
            {
                return ZoneLabels.Info;
            }

            if (zone.HasFlag(ZONE_TYPE.ZONE_PERF))
            {
                return ZoneLabels.Perf;
            }

            if (zone.HasFlag(ZONE_TYPE.ZONE_TRACE))
            {
                return ZoneLabels.Trace;
            }

            if (zone.HasFlag(ZONE_TYPE.ZONE_TEST))
            {
                return ZoneLabels.Test;
            }
                
            if (zone.HasFlag(ZONE_TYPE.ZONE_VERBOSE))
            {
                return ZoneLabels.Verbose;
            }

            // Only ZONE_NONE reaches this point, giving a label of "() ".
            return String.Empty;
        }

        #endregion

        #region LogFile Functions

        /// <summary>
        /// Function to write log message to the log file
        /// <para>
        /// When the log is full the file is moved to the secondary log file and a new one is started.
        /// </para>
        /// </summary>
        /// <param name="message">the text message</param>
        private static void WriteLogToFile(String message)
        {
            try
            {
                try
                {
                    try
                    {
                        // The named mutex is waited on before the try that releases it, so it must
                        // be acquired or recovered before the finally runs ReleaseMutex.
                        logFileMutex.WaitOne();
                    }
                    catch (AbandonedMutexException)
                    {
                        // The mutex is owned even though its previous owner did not release it
                    }

                    // Get an IsolatedStorage object for our use
                    if (isoFile == null)
                    {
                        // Opened once, under the mutex, and reused for all later writes.
                        isoFile = IsolatedStorageFile.GetUserStoreForApplication();
                    }

                    // Keep track of whether this log should be backed up to the other file.
                    Boolean backupCurrentLog = false;

                    // OpenOrCreate followed by a seek to the end appends, and it starts a new file
                    // after a rollover has moved the old one away.
                    using (IsolatedStorageFileStream stream = isoFile.OpenFile(LOG_FILENAME_1, FileMode.OpenOrCreate))
                    {
                        stream.Seek(0, SeekOrigin.End);
                        using (StreamWriter streamWriter = new StreamWriter(stream))
                        {

                            streamWriter.WriteLine(message);
                            // The flush moves the buffered text into the stream so that Position
                            // counts this message before the size check.
                            streamWriter.Flush();

                            // If the current file gets to over 200kb copy it over to a safe 
                            // place for future debugging.
                            if (stream.Position > LOG_FILE_MAX_SIZE)
                            {
                                backupCurrentLog = true;
                            }
                        }
                    }

                    // The move waits until both using blocks have closed the file, because an open
                    // file cannot be moved.
                    if (backupCurrentLog == true)
                    {
                        // Move the current file over to the secondary file.
                        if (isoFile.FileExists(LOG_FILENAME_2))
                        {
                            // MoveFile will not overwrite, so the older backup is deleted first.
                            // At most two files and about 400 KB are kept.
                            isoFile.DeleteFile(LOG_FILENAME_2);
                        }
                        isoFile.MoveFile(LOG_FILENAME_1, LOG_FILENAME_2);
                    }
                }
                catch (Exception)
                {
                    // Writing the log must never fail the caller
                }
            }
            finally
            {
                // This runs even when an error was swallowed, so the mutex is always released.
                logFileMutex.ReleaseMutex();
            }
        }

        #endregion
    }
}
