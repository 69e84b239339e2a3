using System;

namespace velneNex.Umbrella.Concurrency
{
	/// <summary>
	/// One thread that runs queued work by priority; each priority scheduler queues at its own
	/// priority, the lower number first.
	/// </summary>
	public interface IPriorityEventLoopScheduler : INamedScheduler, IDisposable
	{
		INamedScheduler CreatePriorityScheduler(int priority, string name);
	}
}
