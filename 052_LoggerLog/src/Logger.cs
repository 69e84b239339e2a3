/*
 * Static hub that raises LogEvent with a null sender for plain messages and for exceptions.
 * LogException sends the message first, then the stack trace. It then recurses into each inner
 * exception, wrapping that output in opening and closing markers tagged with the outer exception's
 * hash code, so nested levels can be paired.
 */
namespace Logger.Log
{
    using System;

    public static class Logger
    {
        public static event EventHandler<LoggerEventArgs> LogEvent;

        public static void Log(string message)
        {
            LoggerEventArgs e = new LoggerEventArgs();
            if (message != null)
            {
                e.Message = message;
            }
            else
            {
                // A null message becomes a fixed placeholder, so subscribers never get a null
                // Message from this path.
                e.Message = "Empty Log\n";
            }
            if (LogEvent != null)
            {
                LogEvent(null, e);
            }
        }

        public static void LogException(Exception exception)
        {
            if (exception != null)
            {
                if ((exception.Message != null) && (LogEvent != null))
                {
                    LogEvent(null, new LoggerEventArgs("Exception:" + exception.Message));
                }
                if ((exception.StackTrace != null) && (LogEvent != null))
                {
                    LogEvent(null, new LoggerEventArgs("StackTrace:" + exception.StackTrace));
                }
                // Recursion stops at the innermost exception, whose InnerException is null.
                if (exception.InnerException != null)
                {
                    if (LogEvent != null)
                    {
                        LogEvent(null, new LoggerEventArgs("<InnerException>" + exception.GetHashCode()));
                    }
                    LogException(exception.InnerException);
                    if (LogEvent != null)
                    {
                        LogEvent(null, new LoggerEventArgs("</InnerException>" + exception.GetHashCode()));
                    }
                }
            }
        }
    }
}
