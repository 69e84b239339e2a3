// Stands in for the native NativeLoggingProxy.CNativeLoggingProxy component: a message that is output
// (by managed or native code) is raised as LogEvent, with the calling process and thread ids, for the
// managed handler to format and write. The zone travels as the native flags value.
using System;
using System.Diagnostics;
using System.Threading;

namespace NativeLoggingProxy
{
    public delegate void LogEventHandler(LogEventArgs args);

    public static class CNativeLoggingProxy
    {
        public static event LogEventHandler LogEvent;

        public static void OutputLogMessage(uint zone, string sender, string message)
        {
            LogEventHandler handler = LogEvent;
            if (handler != null)
            {
                handler(new LogEventArgs(zone, sender, message, (uint)Environment.ProcessId, (uint)Environment.CurrentManagedThreadId));
            }
        }
    }
}
