// Stands in for the native NCEtwLogWinPrt.CEtwLogging component: the app's event-tracing provider. Each
// event is written as one line, with its level, to the process's trace listeners.
using System.Diagnostics;

namespace NCEtwLogWinPrt
{
    public sealed class CEtwLogging
    {
        private static readonly CEtwLogging instance = new CEtwLogging();

        private CEtwLogging()
        {
        }

        public static CEtwLogging Instance()
        {
            return instance;
        }

        public void NCInfo(string message)
        {
            Trace.WriteLine("[Info] " + message);
        }

        public void NCError(string message)
        {
            Trace.WriteLine("[Error] " + message);
        }
    }
}
