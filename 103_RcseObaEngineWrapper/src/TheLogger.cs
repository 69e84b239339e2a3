/*
 * A lazily created singleton that forwards info and error lines to the CEtwLogging instance. If
 * that instance can't be obtained, every write is silently dropped.
 */
using System;

using RcseObaEnginePRT;

namespace RcseObaEngineWrapper
{
    public class TheLogger
    {
        private static TheLogger m_inst = null;
        private CEtwLogging cviprt = null;

        /// <summary>
        /// A failure from GetInstance is swallowed and cviprt stays null, so WriteLogLine and
        /// WriteLogError then do nothing.
        /// </summary>
        private TheLogger()
        {
            try
            {
                cviprt = CEtwLogging.GetInstance();
            }
            catch(Exception e)
            {
                String ee = e.Message;
            }
        }

        public static TheLogger Instance()
        {
            if (m_inst == null)
                m_inst = new TheLogger();
            return m_inst;
        }

        public bool LoggingEnabled()
        {
            return (cviprt != null && cviprt.ObaInfoEnabled());
        }
        public void WriteLogLine(string entry)
        {
            WriteLogInternal(entry);
        }

        public void WriteLogError(string entry)
        {
            if (cviprt != null)
                cviprt.ObaError(entry);

        }

        private void WriteLogInternal(string entry)
        {
            if (cviprt != null)
                cviprt.ObaInfo(entry);
        }
    }
}
