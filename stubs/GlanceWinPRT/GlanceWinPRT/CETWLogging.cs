// Stands in for the phone's native GlanceWinPRT.CETWLogging: the component's event-tracing logger; events go to the
// trace listeners.
using System.Diagnostics;

namespace GlanceWinPRT
{
    public sealed class CETWLogging
    {
        private static readonly CETWLogging instance = new CETWLogging();

        private CETWLogging()
        {
        }

        public static CETWLogging Instance()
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
