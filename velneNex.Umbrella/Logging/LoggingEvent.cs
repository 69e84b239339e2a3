using System;

namespace velneNex.Umbrella.Logging
{
	/// <summary>
	/// One log entry, as the loggers receive it.
	/// </summary>
	public class LoggingEvent
	{
		public LoggingEvent(string source, LogLevel level, string message, Exception exception)
		{
			Source = source;
			Level = level;
			Message = message;
			Exception = exception;
			ThreadName = System.Threading.Thread.CurrentThread.Name;
			ManagedThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
		}

		public string Source { get; private set; }
		public LogLevel Level { get; private set; }
		public string Message { get; private set; }
		public Exception Exception { get; private set; }
		public string ThreadName { get; private set; }
		public int ManagedThreadId { get; private set; }
	}
}
