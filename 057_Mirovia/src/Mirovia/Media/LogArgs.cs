/*
 * Event arguments that carry a single log message in a public field.
 */
using System;

namespace Mirovia.Media
{
    public class LogArgs : EventArgs
    {
        public string Message;
        public LogArgs(string Message)
        {
            this.Message = Message;
        }
    }
}
