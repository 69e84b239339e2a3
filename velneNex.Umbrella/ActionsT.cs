using System;

namespace velneNex.Umbrella
{
	public static class Actions<T>
	{
		/// <summary>
		/// An action that ignores its argument.
		/// </summary>
		public static readonly Action<T> Null = _ => { };
	}
}
