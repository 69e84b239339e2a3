namespace velneNex.Umbrella.Presentation.Light.Extensions
{
	/// <summary>
	/// The states of an async value view model, in order: new, then waiting (from
	/// WaitingBeforePresent), then completed (from Empty).
	/// </summary>
	public enum AsyncValueDataState
	{
		NotInitialized,
		Initialized,
		WaitingBeforePresent,
		Waiting,
		Refreshing,
		Empty,
		ValuePresent,
		Error,
		// ValuePresent under the name that the presenter reads.
		Value = ValuePresent
	}
}
