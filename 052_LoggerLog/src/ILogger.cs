/*
 * Base class that subscribes its Log handler to the static Logger.LogEvent. It drops null args or
 * null messages, prefixes the rest with the local time and a tab, and passes them to WriteLog,
 * which subclasses must override.
 */
namespace Logger.Log
{
    using System;

    public class ILogger
    {
        public int Register()
        {
            Logger.LogEvent += new EventHandler<LoggerEventArgs>(this.Log);
            return 0;
        }

        public int Unregister()
        {
            // Delegate equality compares target and method, so this new instance detaches the
            // handler that Register added.
            Logger.LogEvent -= new EventHandler<LoggerEventArgs>(this.Log);
            return 0;
        }

        private void Log(object sender, LoggerEventArgs args)
        {
            if (args != null)
            {
                if (args.Message != null)
                {
                    DateTime now = DateTime.Now;
                    this.WriteLog("[" + now.ToString() + "]\t" + args.Message);
                }
            }
        }

        public virtual void WriteLog(string message)
        {
            throw new NotImplementedException();
        }
    }
}
