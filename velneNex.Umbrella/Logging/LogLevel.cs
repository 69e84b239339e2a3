namespace velneNex.Umbrella.Logging
{
	/// <summary>
	/// From the most verbose to the most severe; a logger receives the events at or above its level.
	/// </summary>
	public enum LogLevel
	{
		Debug,
		Info,
		Warn,
		Error,
		Critical
	}
}
