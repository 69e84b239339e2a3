/*
 * Registers one periodic background task under the agent's name through the phone's scheduled
 * action service. Schedule clamps the requested dates, removes any existing task through Stop, and
 * then adds a fresh one.
 */
using System;

using Microsoft.Phone.Scheduler;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.BackgroundAgent
{
    public class PeriodicBackgroundAgent : IBackgroundAgent
    {
        private readonly string description;

        public PeriodicBackgroundAgent(string agentName, string description)
        {
            this.description = description;

            Name = agentName;
        }

        public string Name
        {
            get; private set;
        }

        public void Schedule(DateTime? start = null, DateTime? end = null)
        {
            // A background agent can run no older than 14 days.
            var absoluteEnd = DateTime.Now.AddDays(14);

            // start is only compared with end below. A value that is null or later than the limit
            // becomes now.
            if (start == null || start > absoluteEnd)
                start = DateTime.Now;

            // Example: asking for an end 30 days away gives an expiration 14 days from now.
            if (end == null || end > absoluteEnd)
                end = absoluteEnd;

            // Equal start and end means an empty period, so nothing is stopped or added.
            if (start == end)
                return;

            // Any task with this name is removed first, so Add is never given a name that is
            // already registered.
            Stop();

            try
            {
                var periodicTask = new PeriodicTask(Name);
                periodicTask.Description = description;
                periodicTask.ExpirationTime = (DateTime)end;

                ScheduledActionService.Add(periodicTask);
            }
            catch
            {
            }
        }

        public void Stop()
        {
            ScheduledAction action = ScheduledActionService.Find(Name);

            if (action != null)
            {
                ScheduledActionService.Remove(Name);
            }
        }
    }
}
