using System.Reactive.Concurrency;

namespace Valraria.Client.Concurrency
{
    /// <summary>
    /// Gives the scheduler of a scope of background work.
    /// </summary>
    public interface IBackgroundSchedulerProvider<TScope>
    {
        IScheduler GetScheduler(TScope scope);
    }
}
