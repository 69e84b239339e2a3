using System;
using System.Reactive.Disposables;

namespace velneNex.Umbrella
{
	public static class Actions
	{
		/// <summary>
		/// An action that does nothing.
		/// </summary>
		public static readonly Action Null = () => { };

		/// <summary>
		/// A disposable that runs the action once, on its first Dispose.
		/// </summary>
		public static IDisposable ToDisposable(this Action action)
		{
			return Disposable.Create(action);
		}
	}
}
