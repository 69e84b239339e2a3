// Stands in for the phone's native ServiceUpdaterPRT.EtwLogging component: the updater's event-tracing
// provider. Each event is written as one line, with its level, to the process's trace listeners.
using System.Diagnostics;

namespace ServiceUpdaterPRT
{
    public sealed class EtwLogging
    {
        private static readonly EtwLogging instance = new EtwLogging();

        private EtwLogging()
        {
        }

        public static EtwLogging Instance()
        {
            return instance;
        }

        public void LogInfo(string message)
        {
            Trace.WriteLine("[Info] " + message);
        }

        public void LogWarning(string message)
        {
            Trace.WriteLine("[Warning] " + message);
        }

        public void LogError(string message)
        {
            Trace.WriteLine("[Error] " + message);
        }
    }
}
