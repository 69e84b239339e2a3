namespace velneNex.Umbrella.Logging
{
	/// <summary>
	/// The loggers that log entries are written to.
	/// </summary>
	public interface ILoggerRepository
	{
		void Register(ILogger logger);
		ILogger[] Loggers { get; }
	}
}
