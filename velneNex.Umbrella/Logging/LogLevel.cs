namespace velneNex.Umbrella.Logging
{
	/// <summary>
	/// From the most verbose to the most severe; a logger's level is the least severe entry it asks for.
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
