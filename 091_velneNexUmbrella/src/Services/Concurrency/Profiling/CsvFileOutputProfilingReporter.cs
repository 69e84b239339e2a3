/*
 * Records each profiled scheduler item, and each named step marker, as one tab-separated row in a
 * file created by the isolated storage service. Item fields are turned into escaped strings and
 * gathered in a dictionary keyed by column name. That dictionary goes to a CsvWriter, which writes
 * the row as work on the output scheduler. Dispose flushes the writer and then closes the file
 * stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reactive.Concurrency;
using velneNex.Umbrella;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Services.Contract.Persistence;

namespace velneNex.Umbrella.Services.Concurrency.Profiling
{
	public class CsvFileOutputProfilingReporter : IProfilingReporter, IDisposable
	{
		private const string SchedulerField = "Scheduler";
		private const string StatusField = "Status";
		private const string ScheduledField = "Scheduled";
		private const string CanceledField = "Canceled";
		private const string DelayField = "Delay";
		private const string ExecutedField = "Executed";
		private const string DurationField = "Duration";
		private const string TerminatedField = "Terminated";
		private const string ExceptionField = "Exception";
		private const string OriginContextField = "Origin";

		private readonly IScheduler _outputScheduler;

		private readonly CsvWriter _writer;

		private readonly Stream _stream;

		public CsvFileOutputProfilingReporter(
			IScheduler outputScheduler,
			IIsolatedStorageService storageService,
			string path)
		{
			_outputScheduler = outputScheduler;

			// The storage service creates the file at path, and the stream is kept so that Dispose
			// can close it after the writer is flushed.
			_stream = storageService.CreateFile(path);
			var output = new StreamWriter(_stream);

			_writer = new CsvWriter(outputScheduler, output, SchedulerField, StatusField,
				ScheduledField, CanceledField, DelayField, ExecutedField, DurationField, TerminatedField,
				ExceptionField, OriginContextField);
		}

		public void ItemCompleted(ProfilingScheduledItem item)
		{
			// The capacity matches the ten columns, and the cast on Scheduled makes the call bind
			// to the nullable DateTimeOffset overload of GetValue.
			var values = new Dictionary<string, string>(10)
			{
				{ SchedulerField, item.Scheduler.GetFullName() },
				{ StatusField, item.Status.ToString() },
				{ ScheduledField, GetValue((DateTimeOffset?)item.Scheduled) },
				{ CanceledField, GetValue(item.Canceled) },
				{ DelayField, GetValue(item.Delay) },
				{ ExecutedField, GetValue(item.Executed) },
				{ DurationField, GetValue(item.Duration) },
				{ TerminatedField, GetValue(item.Terminated) },
				{ ExceptionField, GetValue(item.Exception) },
				{ OriginContextField, GetValue(item.OriginContext) },
			};

			_writer.Write(values);
		}

		public void MarkStepCompleted(string name)
		{
			var scheduled = _outputScheduler.Now;

			// A step row fills only the name, the STEP marker and the output scheduler's current
			// time, and CsvWriter leaves the other seven columns empty.
			var values = new Dictionary<string, string>(3)
			{
				{ SchedulerField, name },
				{ StatusField, "STEP" },
				{ ScheduledField, GetValue((DateTimeOffset?)scheduled) }
			};

			_writer.Write(values);
		}

		private string GetValue(SchedulerContext context)
		{
			return context != null ? GetValue(context.ToString()) : string.Empty;
		}

		private string GetValue(Exception exception)
		{
			return exception != null ? GetValue(exception.Message) : null;
		}

		private string GetValue(TimeSpan? timeSpan)
		{
			// The span is written as milliseconds with invariant formatting, so a 1.5 second span
			// becomes 1500 whatever the machine culture.
			return timeSpan != null
				? timeSpan.Value.TotalMilliseconds.ToString(CultureInfo.InvariantCulture)
				: string.Empty;
		}

		private string GetValue(DateTimeOffset? dateTime)
		{
			return dateTime != null
				? dateTime.Value.ToString("hh:mm:ss.fffff", CultureInfo.InvariantCulture)
				: string.Empty;
		}

		/// <summary>
		/// Tabs and line breaks become backslash sequences so that a message cannot split its
		/// column or row, since CsvWriter puts a tab between fields and a line break between rows.
		/// </summary>
		private string GetValue(string s)
		{
			return s
				.Replace("\t", "\\t")
				.Replace("\r", "\\r")
				.Replace("\n", "\\n");
		}

		public void Dispose()
		{
			_writer.Dispose();
			_stream.Dispose();
		}
	}
}
