// Stands in for the phone's Microsoft.Phone.Scheduler.ScheduledNotification (Microsoft.Phone.dll).
namespace Microsoft.Phone.Scheduler
{
    public abstract class ScheduledNotification : ScheduledAction
    {
        protected ScheduledNotification(string name)
            : base(name)
        {
        }

        public string Title { get; set; }

        public string Content { get; set; }

        public RecurrenceInterval RecurrenceType { get; set; }
    }
}
