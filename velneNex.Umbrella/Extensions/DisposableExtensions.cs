using System;
using System.Reactive.Disposables;

namespace velneNex.Umbrella.Extensions
{
	public static class DisposableExtensions
	{
		/// <summary>
		/// Adds the disposable to the composite, so it goes when the composite is disposed.
		/// </summary>
		public static T DisposeWith<T>(this T disposable, CompositeDisposable disposables) where T : IDisposable
		{
			disposables.Add(disposable);
			return disposable;
		}

		public static void SafeDispose(this IDisposable disposable)
		{
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
	}
}
