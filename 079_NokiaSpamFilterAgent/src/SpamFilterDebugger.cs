/*
 * Writes ETW error entries tagged with the caller's identity. Each Log variant captures a fresh
 * stack trace into a shared static field. GetBasicInfo then walks that trace to the first frame
 * outside AgentLog and SpamFilterDebugger, and builds a bracketed prefix of time, assembly name,
 * class and method. The entry always goes to TheLogger's singleton as an error.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Windows;
using System.Reflection;

namespace Nokia.SpamFilter.Agent
{
    /// <summary>
    /// Add debugger.Log methods where functions and methods are started and exited.
    /// </summary>
    public static class SpamFilterDebugger
    {
        /// <summary>
        /// Indicate whether program logic is at the beginning or at the end of method.
        /// </summary>
        public enum LogTiming
        {
            Enter,
            Exit
        };

        /// <summary>
        /// Shared by all methods; each Log variant sets it just before GetBasicInfo reads it.
        /// </summary>
        private static StackTrace stackTrace;

        /// <summary>
        /// Log the calling method to ETW as an error entry
        /// </summary>
        public static void Log()
        {
            stackTrace = new StackTrace();
            string info = GetBasicInfo();
            TheLogger.Instance().WriteLogError(info);
        }

        public static void Log(string message)
        {
            stackTrace = new StackTrace();
            string info = GetBasicInfo() + ": " + message;
            TheLogger.Instance().WriteLogError(info);
        }

        /// <summary>
        /// Calling Log(message) adds one more SpamFilterDebugger frame, which the skip loop in
        /// GetBasicInfo passes over.
        /// </summary>
        public static void Log(string message, bool logMemStats)
        {
            Log(message);
            if (logMemStats)
            {
                MemStats();
            }
        }

        public static void LogWhen(LogTiming when)
        {
            stackTrace = new StackTrace();
            string info = GetBasicInfo() + ": " + (when == LogTiming.Enter ? "ENTER" : "EXIT");
            TheLogger.Instance().WriteLogError(info);
        }

        public static void MemStats()
        {
        }

        private static string GetBasicInfo()
        {
            // Frame 0 is the Log method that built the trace, so the search starts at 1. For
            // example, caller → AgentLog.WriteLogError(line) → WriteLogError(line,false) →
            // Log(line,false) → Log(line) gives frames 1–3 inside the skipped classes, and the
            // loop stops at frame 4, the caller.
            int framenr = 1;
            string thisClass = string.Empty;
            // Skip the AgentLog leaves
            for (; framenr < stackTrace.FrameCount; framenr++)
            {
                thisClass = stackTrace.GetFrame(framenr).GetMethod().DeclaringType.Name;
                if (thisClass != "AgentLog" && thisClass != "SpamFilterDebugger")
                {
                    break;
                }
            }

            string info = string.Empty;
            // The result looks like "[14:03:07.250][AssemblyName][Class][Method]", and Log appends
            // ": message".
            info += Emphasize(TimeStamp());
            info += Emphasize(ProjectName());
            info += Emphasize(stackTrace.GetFrame(framenr).GetMethod().DeclaringType.Name);
            info += Emphasize(stackTrace.GetFrame(framenr).GetMethod().Name);
            return info;
        }

        private static string ProjectName()
        {
            // Parses the executing assembly's full name and keeps only the simple name, dropping
            // version, culture and key.
            AssemblyName assemblyName = new AssemblyName(Assembly.GetExecutingAssembly().FullName);
            return assemblyName.Name;
        }

        private static string FunctionName()
        {
            return stackTrace.GetFrame(1).GetMethod().Name;
        }

        private static string ClassName()
        {
            return stackTrace.GetFrame(1).GetMethod().DeclaringType.Name;
        }

        private static string TimeStamp()
        {
            return DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        private static string Emphasize(string message)
        {
            return "[" + message + "]";
        }
    }
}
