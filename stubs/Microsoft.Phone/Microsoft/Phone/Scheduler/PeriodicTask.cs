// Stands in for the phone's Microsoft.Phone.Scheduler.PeriodicTask (Microsoft.Phone.dll).
namespace Microsoft.Phone.Scheduler
{
    public sealed class PeriodicTask : ScheduledTask
    {
        public PeriodicTask(string name)
            : base(name)
        {
        }
    }
}
