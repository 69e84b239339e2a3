namespace velneNex.Umbrella.Presentation
{
	/// <summary>
	/// A gate starts closed.
	/// </summary>
	public enum GateStatus
	{
		Closed,
		Opened,
		Destroyed
	}
}
