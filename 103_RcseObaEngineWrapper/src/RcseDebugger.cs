/*
 * Builds log lines prefixed with the bracketed time, assembly, calling class and calling method,
 * and passes them to TheLogger. Each public entry point first captures a fresh stack trace into
 * the shared static field. GetBasicInfo then reads frame 1 of that trace, which is the method that
 * called Log or LogWhen. A line looks like [09:05:03.120][assembly][class][method]: ENTER.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Globalization;


namespace RcseObaEngineWrapper
{
    public static class RcseDebugger
    {
        private static StackTrace stackTrace;

        static public void Log()
        {
            // This must run before GetBasicInfo. Frame 0 is this method, so frame 1 names the
            // caller.
            stackTrace = new StackTrace();
            String message = GetBasicInfo();
            TheLogger.Instance().WriteLogLine(message);
        }

        static public void Log(String message)
        {
            stackTrace = new StackTrace();
            String logMessage = GetBasicInfo() + ": " + message;
            TheLogger.Instance().WriteLogLine(logMessage);
        }

        static public void LogWhen(LogTiming when)
        {
            stackTrace = new StackTrace();
            // Any value other than Enter is logged as EXIT, including LogWhenExit.
            String logMessage = GetBasicInfo() + ": " + ((LogTiming.Enter == when)? "ENTER" : "EXIT");
            TheLogger.Instance().WriteLogLine(logMessage);
        }

        public enum LogTiming
        {
            Enter,
            Exit,
            /// <summary>
            /// The aliases share values with Enter and Exit, so callers can use either name.
            /// </summary>
            LogWhenEnter = Enter,
            LogWhenExit = Exit,
        };


        private static String GetBasicInfo()
        {
            return Emphasize(TimeStamp()) + Emphasize(ProjectName()) + Emphasize(ClassName()) + Emphasize(FunctionName());
        }

        private static String ProjectName()
        {
            AssemblyName assemblyName = new AssemblyName(Assembly.GetExecutingAssembly().FullName);
            return assemblyName.Name;
        }

        private static String FunctionName()
        {
            return stackTrace.GetFrame(1).GetMethod().Name;
        }

        private static String ClassName()
        {
            return stackTrace.GetFrame(1).GetMethod().DeclaringType.Name;
        }

        private static String TimeStamp()
        {
            return DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        private static String Emphasize(String message)
        {
            return "[" + message + "]";
        }
    }
}
