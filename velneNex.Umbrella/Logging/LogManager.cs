using System;
using System.Globalization;
using System.Linq;

namespace velneNex.Umbrella.Logging
{
	/// <summary>
	/// Hands out the log of a source; an entry is written when it reaches the level of the most
	/// verbose logger of the current repository, and then every logger receives it.
	/// </summary>
	public static class LogManager
	{
		private static LogLevel? _lowestLevel;

		internal static ILoggerRepository Repository { get; set; }

		public static ILog GetLogger(Type type)
		{
			return GetLogger(type.FullName);
		}

		public static ILog GetLogger(string name)
		{
			return new Log(name);
		}

		/// <summary>
		/// Takes the loggers' levels again, after one of them changed.
		/// </summary>
		public static void RefreshLogLevel()
		{
			var repository = Repository;
			var loggers = repository == null ? new ILogger[0] : repository.Loggers;
			_lowestLevel = loggers.Length == 0 ? (LogLevel?)null : loggers.Min(l => l.LogLevel);
		}

		private static bool IsEnabled(LogLevel level)
		{
			return _lowestLevel.HasValue && level >= _lowestLevel.Value;
		}

		private static void Write(string source, LogLevel level, object message, Exception exception, object[] args)
		{
			var repository = Repository;
			if (repository == null || !IsEnabled(level))
			{
				return;
			}

			exception = exception ?? message as Exception;
			var text = message == null ? null : message.ToString();
			if (args != null && args.Length > 0)
			{
				text = string.Format(CultureInfo.InvariantCulture, text, args);
			}

			var loggingEvent = new LoggingEvent(source, level, text, exception);
			foreach (var logger in repository.Loggers)
			{
				logger.Log(loggingEvent);
			}
		}

		private sealed class Log : ILog
		{
			private readonly string _source;

			public Log(string source)
			{
				_source = source;
			}

			public bool IsDebugEnabled
			{
				get { return IsEnabled(LogLevel.Debug); }
			}

			public void Debug(object message) { Write(_source, LogLevel.Debug, message, null, null); }
			public void Debug(object message, Exception exception) { Write(_source, LogLevel.Debug, message, exception, null); }
			public void DebugFormat(object format, params object[] args) { Write(_source, LogLevel.Debug, format, null, args); }
			public void Info(object message) { Write(_source, LogLevel.Info, message, null, null); }
			public void InfoFormat(object format, params object[] args) { Write(_source, LogLevel.Info, format, null, args); }
			public void Warn(object message) { Write(_source, LogLevel.Warn, message, null, null); }
			public void Warn(object message, Exception exception) { Write(_source, LogLevel.Warn, message, exception, null); }
			public void WarnFormat(object format, params object[] args) { Write(_source, LogLevel.Warn, format, null, args); }
			public void Error(object message) { Write(_source, LogLevel.Error, message, null, null); }
			public void Error(object message, Exception exception) { Write(_source, LogLevel.Error, message, exception, null); }
			public void ErrorFormat(object format, params object[] args) { Write(_source, LogLevel.Error, format, null, args); }
		}

		public static ILog GetLogger<T>()
		{
			return GetLogger(typeof(T));
		}
	}
}
