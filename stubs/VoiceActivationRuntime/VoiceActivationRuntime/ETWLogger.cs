// Stands in for the phone's native VoiceActivationRuntime.ETWLogger: the engine's event-tracing logger; events go
// to the trace listeners.
using System.Diagnostics;

namespace VoiceActivationRuntime
{
    public sealed class ETWLogger
    {
        private static readonly ETWLogger instance = new ETWLogger();

        private ETWLogger()
        {
        }

        public static ETWLogger Instance
        {
            get { return instance; }
        }

        public void LogInfo(string message)
        {
            Trace.WriteLine("[Info] " + message);
        }
    }
}
