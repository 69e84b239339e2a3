using System;
using System.Reactive.Linq;
using Windows.Foundation;

namespace velneNex.Umbrella
{
	public static class AsyncOperationExtensions
	{
		/// <summary>
		/// The operation's result as an async value.
		/// </summary>
		public static IAsyncValue<T> AsAsyncValue<T>(this IAsyncOperation<T> operation)
		{
			return Observable.FromAsync(() => operation.AsTask()).AsAsyncValue();
		}
	}
}
