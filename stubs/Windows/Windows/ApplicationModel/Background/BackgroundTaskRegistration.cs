// Stand-in for the phone's Windows.ApplicationModel.Background.BackgroundTaskRegistration (Windows Runtime): the app's registered tasks, kept for the run of the program.
using System;
using System.Collections.Generic;
using PhoneHostRuntime;

namespace Windows.ApplicationModel.Background
{
    public sealed class BackgroundTaskRegistration : IBackgroundTaskRegistration
    {
        private static readonly Dictionary<Guid, IBackgroundTaskRegistration> Registered = new Dictionary<Guid, IBackgroundTaskRegistration>();

        internal BackgroundTaskRegistration(string name, string taskEntryPoint, IBackgroundTrigger trigger)
        {
            TaskId = Guid.NewGuid();
            Name = name;
            TaskEntryPoint = taskEntryPoint;
            Trigger = trigger;
        }

        public static IReadOnlyDictionary<Guid, IBackgroundTaskRegistration> AllTasks
        {
            get
            {
                lock (Registered)
                {
                    return new Dictionary<Guid, IBackgroundTaskRegistration>(Registered);
                }
            }
        }

        public Guid TaskId { get; private set; }

        public string Name { get; private set; }

        // The class the host runs for this task (its entry point).
        public string TaskEntryPoint { get; private set; }

        internal IBackgroundTrigger Trigger { get; private set; }

        public event BackgroundTaskProgressEventHandler Progress;

        public event BackgroundTaskCompletedEventHandler Completed;

        public void Unregister(bool cancelTask)
        {
            lock (Registered)
            {
                Registered.Remove(TaskId);
            }
            WindowsRecords.Add("BackgroundTask", "unregistered " + Name);
        }

        internal static void Add(BackgroundTaskRegistration registration)
        {
            lock (Registered)
            {
                Registered.Add(registration.TaskId, registration);
            }
            WindowsRecords.Add("BackgroundTask", "registered " + registration.Name + " -> " + registration.TaskEntryPoint + " on " + registration.Trigger);
        }

        internal void RaiseProgress(uint progress)
        {
            BackgroundTaskProgressEventHandler handler = Progress;
            if (handler != null)
            {
                handler(this, new BackgroundTaskProgressEventArgs(TaskId, progress));
            }
        }

        internal void RaiseCompleted()
        {
            BackgroundTaskCompletedEventHandler handler = Completed;
            if (handler != null)
            {
                handler(this, new BackgroundTaskCompletedEventArgs(TaskId));
            }
        }
    }
}
