using System;
using System.Reactive.Concurrency;

namespace velneNex.Umbrella.Concurrency
{
	/// <summary>
	/// A scheduler that owns its thread; disposing it stops the thread.
	/// </summary>
	public interface IDisposableScheduler : IScheduler, IDisposable
	{
	}
}
