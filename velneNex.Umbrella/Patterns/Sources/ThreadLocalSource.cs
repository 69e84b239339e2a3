using System.Threading;

namespace velneNex.Umbrella.Patterns.Sources
{
	/// <summary>
	/// Holds one value per thread; a thread that has set nothing reads the default.
	/// </summary>
	public class ThreadLocalSource<T> : ISource<T>
	{
		private readonly ThreadLocal<T> _value = new ThreadLocal<T>();

		public T Value
		{
			get { return _value.Value; }
			set { _value.Value = value; }
		}
	}
}
