/*
 * Holds a process-wide logging flag, false until Enablelog sets it, which Console checks before
 * each message.
 */
using System;


namespace EvmeVia
{
    class RenvarioLog
    {
        static bool _enableLog;

        public static void Enablelog(bool enable)
        {
            _enableLog = enable;
        }

        public static void Console(string log)
        {
            if (_enableLog)
            {
            }
        }
    }
}
