/*
 * Formats a LoggingEvent as a bracketed header line, then the message, then a tab-indented line
 * holding the exception text.
 */
using System.Reactive.Concurrency;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Logging
{
	public class DefaultLoggingFormatter : ILoggingFormatter
	{
		private readonly IScheduler _timeReferenceScheduler;

		public DefaultLoggingFormatter( IScheduler timeReferenceScheduler )
		{
			_timeReferenceScheduler = timeReferenceScheduler;
		}

		public string Format( LoggingEvent loggingEvent )
		{
			var exception = loggingEvent.Exception.SelectOrDefault( e => e.ToString() );
			// The time comes from the scheduler's Now and is written in the universal sortable "u"
			// pattern; a Warn event shows its level as WARN after the thread name and managed
			// thread id.
			return "[{0:u}][{1}][{2}/{3}][{4}]{5}\n\t{6}".InvariantCultureFormat(
				_timeReferenceScheduler.Now,
				loggingEvent.ThreadName,
				loggingEvent.ManagedThreadId,
				loggingEvent.Level.ToString().ToUpperInvariant(),
				loggingEvent.Source.GetShortName(),
				loggingEvent.Message,
				exception
				);
		}
	}
}
