// Stands in for the phone's Microsoft.Phone.Scheduler.SchedulerServiceException (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Scheduler
{
    public class SchedulerServiceException : Exception
    {
        public SchedulerServiceException(string message)
            : base(message)
        {
        }
    }
}
