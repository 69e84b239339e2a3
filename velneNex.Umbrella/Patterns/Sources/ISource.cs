namespace velneNex.Umbrella.Patterns.Sources
{
	/// <summary>
	/// A place that holds one value.
	/// </summary>
	public interface ISource<T>
	{
		T Value { get; set; }
	}
}
