// Stands in for the native NokiaFrameworkOBAWinPRT.CEtwLogging: the component's event-tracing provider. Each event is
// written as one line, with its level, to the process's trace listeners.
using System;
using System.Diagnostics;

namespace NokiaFrameworkOBAWinPRT
{
    public sealed class CEtwLogging
    {
        private static readonly CEtwLogging instance = new CEtwLogging();

        public static CEtwLogging Instance()
        {
            return instance;
        }

        public void ObaInfo(string message)
        {
            Trace.WriteLine("[Info] " + message);
        }

        public void ObaError(string message)
        {
            Trace.WriteLine("[Error] " + message);
        }

        public void MemStats()
        {
            Trace.WriteLine("[Info] memory " + GC.GetTotalMemory(false) + " bytes");
        }
    }
}
