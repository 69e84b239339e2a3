using System;

namespace velneNex.Umbrella.Services.Diagnostics
{
	public class MeasureEntry
	{
		/// <summary>
		/// Specific name for the performance measurement. Examples of names are "UIThread" and "SD400".
		/// </summary>
		public string Name { get; set; }

		public DateTime StartTime { get; set; }
			
		/// <summary>
		/// Null when the measurement has not finished.
		/// </summary>
		public TimeSpan? Duration { get; set; }

		public int ThreadId { get; set; }
	}
}
