using System;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.BackgroundAgent
{
	/// <summary>
	/// Service to manage periodic and resource intensive <see cref="ScheduledAction" />
	/// 
	/// </summary>
	public interface IBackgroundAgent
	{
		/// <summary>
		/// Gets the name of the task.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Activates the specified task. If no start time is specified, the task will restart.
		/// </summary>
		void Schedule( DateTime? start = null, DateTime? end = null );

		/// <summary>
		/// Stops this instance.
		/// </summary>
		void Stop();
	}
}
