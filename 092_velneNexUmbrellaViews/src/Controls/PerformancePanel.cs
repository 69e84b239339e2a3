/*
 * Wraps a single piece of content and reports timing for its layout passes. Each MeasureOverride
 * and ArrangeOverride call runs inside a Performance.Measure scope. One stopwatch times the base
 * layout call, and at debug level a second logs the time since the previous pass of the same kind.
 * Measure and arrange keep separate stopwatches and counters, so they are numbered independently,
 * and the static counter gives each instance its own number in log lines.
 */
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Services.Diagnostics;

namespace velneNex.Umbrella.Views.Controls
{
	public class PerformancePanel : ContentControl
	{
		private static readonly ILog _log = LogManager.GetLogger("PerformancePanel");

		/// <summary>
		/// Started at the beginning of each pass and never stopped, so it measures the gap between
		/// consecutive passes; while it is not running, no pass of that kind has happened yet.
		/// </summary>
		private readonly Stopwatch previousMeasureSw;
		private readonly Stopwatch previousArrangeSw;

		private readonly Stopwatch measureSw;
		private readonly Stopwatch arrangeSw;

		/// <summary>
		/// Counters start at zero and are incremented only from the second pass on, so the first
		/// measure logs as #0 and the second as #1.
		/// </summary>
		private long measureNo = 0;
		private long arrangeNo = 0;


		static long nextInstanceNo = 0;
		readonly long instanceNo;

		public PerformancePanel()
		{
			previousMeasureSw = new Stopwatch();
			previousArrangeSw = new Stopwatch();

			measureSw = new Stopwatch();
			arrangeSw = new Stopwatch();

			instanceNo = nextInstanceNo++;
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			using (Performance.Measure(string.Format(CultureInfo.InvariantCulture, "[{0}-{1}] Measure", Name, instanceNo, measureNo)))
			{
				if (previousMeasureSw.IsRunning)
				{
					++measureNo;
					if (_log.IsDebugEnabled)
					{
						_log.DebugFormat("[{0}-{1}] Measure #{2}, time since measure: {3}ms [{4}]",
						                 Name, instanceNo, measureNo, previousMeasureSw.ElapsedMilliseconds, availableSize);
					}
				}
				else if (_log.IsDebugEnabled)
				{
					_log.DebugFormat("[{0}-{1}] Measure #{2} [{3}]",
					                 Name, instanceNo, measureNo, availableSize);
				}
				// Restarting here, before the base call, makes the next pass report the interval
				// from the start of this pass, with this pass's layout work included.
				previousMeasureSw.Reset();
				previousMeasureSw.Start();

				measureSw.Reset();
				measureSw.Start();
				// The finally block logs the duration even when the base layout call throws.
				try
				{
					return base.MeasureOverride(availableSize);
				}
				finally
				{
					if (_log.IsDebugEnabled)
					{
						_log.DebugFormat("[{0}-{1}] Measure Time={2}ms", Name, instanceNo, measureSw.ElapsedMilliseconds);
					}

					measureSw.Stop();
				}
			}
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			using (Performance.Measure(string.Format(CultureInfo.InvariantCulture, "[{0}-{1}] Arrange", Name, instanceNo, arrangeNo)))
			{
				if (previousArrangeSw.IsRunning)
				{
					++arrangeNo;
					if (_log.IsDebugEnabled)
					{
						_log.DebugFormat("[{0}-{1}] Arrange #{2}, time last arrange: {3}ms [{4}]",
						                             Name, instanceNo, arrangeNo, previousArrangeSw.ElapsedMilliseconds, finalSize);
					}
				}
				else if (_log.IsDebugEnabled)
				{
					_log.DebugFormat("[{0}-{1}] Arrange #{2} [{3}]",
					                             Name, instanceNo, arrangeNo, finalSize);
				}
				// Same restart as in measure, kept separately so arrange intervals are not mixed
				// with measure intervals.
				previousArrangeSw.Reset();
				previousArrangeSw.Start();

				arrangeSw.Reset();
				arrangeSw.Start();
				try
				{
					return base.ArrangeOverride(finalSize);
				}
				finally
				{
					if (_log.IsDebugEnabled)
					{
						_log.DebugFormat("[{0}-{1}] Arrange Time={2}ms", Name, instanceNo, arrangeSw.ElapsedMilliseconds);
					}

					arrangeSw.Stop();
				}
			}
		}
	}
}
