using System;

namespace velneNex.Umbrella
{
	/// <summary>
	/// A value that arrives later: a cold observable that yields at most one value and completes,
	/// or fails. Each subscription runs the work again.
	/// </summary>
	public interface IAsyncValue<out T> : IObservable<T>
	{
	}
}
