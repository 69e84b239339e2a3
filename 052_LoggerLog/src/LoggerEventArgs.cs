/*
 * Event data carrying one log message string from Logger to subscribers; Message may be null.
 */
namespace Logger.Log
{
    using System;

    public class LoggerEventArgs : EventArgs
    {
        public LoggerEventArgs()
        {
        }

        public LoggerEventArgs(string message)
        {
            this.Message = message;
        }

        public string Message { get; set; }
    }
}
