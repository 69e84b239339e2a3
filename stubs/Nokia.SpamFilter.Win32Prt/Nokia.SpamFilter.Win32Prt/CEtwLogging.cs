// Stands in for the native Nokia.SpamFilter.Win32Prt.CEtwLogging: the component's event-tracing provider. Each event
// is written as one line, with its level, to the process's trace listeners.
using System;
using System.Diagnostics;

namespace Nokia.SpamFilter.Win32Prt
{
    public sealed class CEtwLogging : IDisposable
    {
        public void ObaInfo(string message)
        {
            Trace.WriteLine("[Info] " + message);
        }

        public void ObaError(string message)
        {
            Trace.WriteLine("[Error] " + message);
        }

        public bool ObaInfoEnabled()
        {
            return true;
        }

        public void MemStats()
        {
            Trace.WriteLine("[Info] memory " + GC.GetTotalMemory(false) + " bytes");
        }

        public void Dispose()
        {
        }
    }
}
