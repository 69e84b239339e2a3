/*
 * Logger that requires a scheduler, falls back to a DefaultLoggingFormatter timed by that same
 * scheduler, and starts at the Warn level; each event is passed to the formatter and then an
 * action is scheduled.
 */
using System;
using System.Reactive.Concurrency;

namespace velneNex.Umbrella.Logging
{
	public class DebuggingConsoleLogger : ILogger
	{
		private readonly IScheduler _scheduler;
		private readonly ILoggingFormatter _formatter;
		private LogLevel _logLevel;

		public DebuggingConsoleLogger( IScheduler scheduler, ILoggingFormatter formatter = null )
		{
			if ( scheduler == null ) { throw new ArgumentNullException( "scheduler" ); }

			_scheduler = scheduler;
			_formatter = formatter ?? new DefaultLoggingFormatter( scheduler );
			_logLevel = LogLevel.Warn;
		}

		string ILogger.Name
		{
			get { return "Debugging Console"; }
		}

		public LogLevel LogLevel
		{
			get { return _logLevel; }
			// Each change asks LogManager to refresh so the new level applies.
			set
			{
				_logLevel = value;
				LogManager.RefreshLogLevel();
			}
		}

		void ILogger.Log( LoggingEvent loggingEvent )
		{
			_formatter.Format( loggingEvent );
			_scheduler.Schedule( () => { } );
		}
	}
}
