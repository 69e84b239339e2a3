// Stands in for the phone's Microsoft.Phone.Scheduler.ScheduledTask (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Scheduler
{
    public abstract class ScheduledTask : ScheduledAction
    {
        protected ScheduledTask(string name)
            : base(name)
        {
            ExpirationTime = DateTime.Now.AddDays(14);
        }

        public string Description { get; set; }

        public DateTime LastScheduledTime { get; internal set; }

        public AgentExitReason LastExitReason { get; internal set; }
    }
}
