// Stands in for the phone's Microsoft.Phone.Scheduler.ResourceIntensiveTask (Microsoft.Phone.dll).
namespace Microsoft.Phone.Scheduler
{
    public sealed class ResourceIntensiveTask : ScheduledTask
    {
        public ResourceIntensiveTask(string name)
            : base(name)
        {
        }
    }
}
