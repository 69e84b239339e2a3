namespace velneNex.Umbrella.Logging
{
	/// <summary>
	/// A log output: it receives the events at or above its level.
	/// </summary>
	public interface ILogger
	{
		string Name { get; }
		LogLevel LogLevel { get; }
		void Log(LoggingEvent loggingEvent);
	}
}
