using System;

namespace Nokia.SilentInstaller.Agent
{
    /// <summary>One line of the agent's log: the message and when it was written.</summary>
    internal sealed class Log
    {
        public Log(string message)
        {
            Message = message;
            LogTime = DateTime.Now;
        }

        public string Message { get; private set; }

        public DateTime LogTime { get; private set; }
    }
}
