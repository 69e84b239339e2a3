namespace velneNex.Umbrella.Logging
{
	/// <summary>
	/// A log output; its level tells how verbose the log must be for it.
	/// </summary>
	public interface ILogger
	{
		string Name { get; }
		LogLevel LogLevel { get; }
		void Log(LoggingEvent loggingEvent);
	}
}
