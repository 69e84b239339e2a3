namespace WelveNix
{
	/// <summary>
	/// Interface for String Resource lookup in WindowsRuntimeComponent.
	/// </summary>	
	public interface IStringResources  
	{
		/// <summary>
		/// Implementations in this component return empty, not null, for unknown ids.
		/// </summary>
		string Text(string id);
	}
}
