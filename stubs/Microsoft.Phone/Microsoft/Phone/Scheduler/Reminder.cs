// Stands in for the phone's Microsoft.Phone.Scheduler.Reminder (Microsoft.Phone.dll).
namespace Microsoft.Phone.Scheduler
{
    public sealed class Reminder : ScheduledNotification
    {
        public Reminder(string name)
            : base(name)
        {
        }
    }
}
