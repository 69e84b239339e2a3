using System.Reactive.Concurrency;

namespace velneNex.Umbrella.Concurrency
{
	public interface ISchedulersProvider
	{
		IScheduler Default { get; }
	}
}
