/*
 * Lazily created singleton that wraps a CEtwLogging session. If constructing the session throws,
 * the exception is dropped and the field stays null, so every write method then does nothing.
 * Errors go to ObaError and plain lines go to ObaInfo. Dispose releases the session and clears the
 * field, after which the same instance ignores writes.
 */
using Nokia.SpamFilter.Win32Prt;
using System;

namespace Nokia.SpamFilter.Agent
{
    public class TheLogger : IDisposable
    {
        static TheLogger m_inst = null;
        private CEtwLogging cviprt = null;

        private TheLogger()
        {
            try
            {
                cviprt = new CEtwLogging();
            }
            catch (Exception e)
            {
                string msg = e.Message;
            }
        }

        public void Dispose()
        {
            if (cviprt != null)
            {
                cviprt.Dispose();
                cviprt = null;
            }
        }

        public static TheLogger Instance()
        {
            // The instance is created on first use and returned on every later call, including
            // after Dispose.
            if (m_inst == null) m_inst = new TheLogger();
            return m_inst;
        }

        public bool LoggingEnabled()
        {
            // Reports whether info entries would be written; WriteLogError does not check it.
            return cviprt != null && cviprt.ObaInfoEnabled();
        }

        public void WriteLogLine(string entry)
        {
            // Add to ETW
            WriteLogInternal(entry);
        }

        public void WriteLogError(string entry)
        {
            // Add as Error to ETW regardless of the console logging level
            if (cviprt != null)
            {
                cviprt.ObaError(entry);
            }
        }

        private void WriteLogInternal(string entry)
        {
            // Add to ETW
            if (cviprt != null)
            {
                cviprt.ObaInfo(entry);
            }
        }

        public void MemStats()
        {
            // Add to ETW
            if (cviprt != null)
            {
                cviprt.MemStats();
            }
        }
    }
}
