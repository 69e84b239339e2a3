namespace velneNex.Umbrella.Patterns
{
	/// <summary>
	/// State that is saved under its Id when the app is put away, and given back when it returns.
	/// </summary>
	public interface IPersistableState
	{
		string Id { get; }
		object SaveState();
		void LoadState(object state);
	}
}
