using System;

namespace Logger.Log
{
    public class LoggerEventArgs :EventArgs
    {

        public LoggerEventArgs()
        {
            // Placeholder text for events raised without a message, instead of null.
            Message = "UnSet";
        }

        public LoggerEventArgs(string  newMessage)
        {
            Message = newMessage;
        }

        public string Message { get; set; }
    }
}
