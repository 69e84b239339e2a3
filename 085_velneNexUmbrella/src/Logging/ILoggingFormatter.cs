namespace velneNex.Umbrella.Logging
{
	/// <summary>
	///   Converting a <see cref="LoggingEvent" /> to a string
	/// </summary>
	public interface ILoggingFormatter
	{
		/// <summary>
		///   Formats the specified logging event.
		/// </summary>
		/// <param name="loggingEvent"> The logging event. </param>
		string Format( LoggingEvent loggingEvent );
	}
}
