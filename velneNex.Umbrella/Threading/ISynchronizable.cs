namespace velneNex.Umbrella.Threading
{
	/// <summary>
	/// An object whose work is done under its lock.
	/// </summary>
	public interface ISynchronizable<T>
	{
		Lock<T> Lock { get; }
	}
}
