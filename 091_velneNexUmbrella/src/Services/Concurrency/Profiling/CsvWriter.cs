/*
 * Writes tab-separated rows whose column order is fixed by the headers given at construction. The
 * header row and every data row are each written and flushed as a separate piece of work on the
 * output scheduler. The header work is scheduled in the constructor, before any Write call can
 * schedule a row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Concurrency;

namespace velneNex.Umbrella.Services.Concurrency.Profiling
{
	internal class CsvWriter : IDisposable
	{
		private readonly IScheduler _outputScheduler;

		private readonly TextWriter _output;

		private readonly string[] _headers;

		public CsvWriter(IScheduler outputScheduler, TextWriter output, params string[] headers)
		{
			if (headers == null || headers.Length == 0)
			{
				throw new ArgumentNullException("headers");
			}

			_outputScheduler = outputScheduler;
			_output = output;
			_headers = headers;

			_outputScheduler.Schedule(WriteHeaders);
		}

		private void WriteHeaders()
		{
			var i = false;
			foreach (var header in _headers)
			{
				if (i)
				{
					_output.Write('\t');
				}
				_output.Write(header);

				i = true;
			}
			_output.WriteLine();

			_output.Flush();
		}

		/// <summary>
		/// Values are looked up by header, so extra keys are ignored and absent ones give an empty
		/// field.
		/// </summary>
		public void Write(IDictionary<string, string> values)
		{
			_outputScheduler.Schedule(() =>
			{
				var i = false;
				foreach (var header in _headers)
				{
					if (i)
					{
						_output.Write('\t');
					}
					_output.Write(GetValue(values, header));

					i = true;
				}
				_output.WriteLine();

				_output.Flush();
			});
		}

		private string GetValue(IDictionary<string, string> values, string header)
		{
			if (!values.ContainsKey(header))
			{
				return string.Empty;
			}

			return values[header];
		}

		public void Dispose()
		{
			_output.Flush();
		}
	}
}
