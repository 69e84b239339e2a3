// Stands in for the phone's Microsoft.Phone.Scheduler.ScheduledAction (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Scheduler
{
    public abstract class ScheduledAction
    {
        protected ScheduledAction(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            Name = name;
            BeginTime = DateTime.Now;
            ExpirationTime = DateTime.MaxValue;
        }

        public string Name { get; private set; }

        public DateTime BeginTime { get; set; }

        public DateTime ExpirationTime { get; set; }

        public bool IsEnabled { get; internal set; }

        public bool IsScheduled { get; internal set; }
    }
}
