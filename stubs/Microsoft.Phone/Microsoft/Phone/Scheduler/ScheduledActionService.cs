// Stands in for the phone's Microsoft.Phone.Scheduler.ScheduledActionService (Microsoft.Phone.dll): the
// scheduled actions are kept in memory by name, and each change is recorded for the host to print. An agent that
// aborts is off until the app schedules its task again; that mark is kept in the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhoneHostRuntime;

namespace Microsoft.Phone.Scheduler
{
    public static class ScheduledActionService
    {
        private static readonly List<ScheduledAction> actions = new List<ScheduledAction>();

        public static void Add(ScheduledAction action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            lock (actions)
            {
                if (actions.Any(a => a.Name == action.Name))
                {
                    throw new InvalidOperationException("A scheduled action named " + action.Name + " already exists.");
                }
                action.IsEnabled = true;
                action.IsScheduled = true;
                actions.Add(action);
                if (action is ScheduledTask) File.Delete(AbortedFile);
            }
            HostRecords.Add("schedule", "Add " + action.GetType().Name + " " + action.Name);
        }

        /// <summary>For the host: whether the app's agent is off, since it aborted and the app has not scheduled its task again.</summary>
        public static bool AgentIsOff
        {
            get { return File.Exists(AbortedFile); }
        }

        internal static void AgentAborted()
        {
            lock (actions)
            {
                foreach (ScheduledTask task in actions.OfType<ScheduledTask>()) task.IsScheduled = false;
                File.WriteAllText(AbortedFile, "");
            }
        }

        private static string AbortedFile
        {
            get { return Path.Combine(Path.GetDirectoryName(global::Windows.Storage.ApplicationData.Current.LocalFolder.Path), "ScheduledAgentAborted"); }
        }

        public static ScheduledAction Find(string name)
        {
            lock (actions)
            {
                return actions.FirstOrDefault(a => a.Name == name);
            }
        }

        public static IEnumerable<T> GetActions<T>() where T : ScheduledAction
        {
            lock (actions)
            {
                return actions.OfType<T>().ToList();
            }
        }

        public static void Remove(string name)
        {
            lock (actions)
            {
                ScheduledAction action = actions.FirstOrDefault(a => a.Name == name);
                if (action == null)
                {
                    throw new InvalidOperationException("No scheduled action is named " + name + ".");
                }
                action.IsScheduled = false;
                actions.Remove(action);
            }
            HostRecords.Add("schedule", "Remove " + name);
        }
    }
}
