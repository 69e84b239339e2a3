using velneNex.Umbrella.Logging;

namespace velneNex.Umbrella.Extensions
{
	public static class LogExtensionPoint
	{
		/// <summary>
		/// The log of the object's type.
		/// </summary>
		public static ILog Log(this object source)
		{
			return LogManager.GetLogger(source.GetType());
		}

		/// <summary>
		/// The log of the given type.
		/// </summary>
		public static ILog Log<T>(this object source)
		{
			return LogManager.GetLogger(typeof(T));
		}
	}
}
