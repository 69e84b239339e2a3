namespace velneNex.Umbrella
{
	/// <summary>
	/// A pair with settable parts.
	/// </summary>
	public class Tuple<T1, T2>
	{
		public T1 T { get; set; }
		public T2 U { get; set; }
	}
}
