// Stands in for the phone's native first-use event-tracing provider: each event is written as one line,
// with its level, to the process's trace listeners.
using System.Diagnostics;

namespace Nokia.FUE.WinPRTRegistry
{
    public sealed class CFueEtwLogging
    {
        private static readonly CFueEtwLogging instance = new CFueEtwLogging();

        private CFueEtwLogging()
        {
        }

        public static CFueEtwLogging Instance()
        {
            return instance;
        }

        public void FueInfo(string message)
        {
            Trace.WriteLine("[Info] " + message);
        }
    }
}
