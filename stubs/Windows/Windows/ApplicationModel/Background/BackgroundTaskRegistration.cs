// Stand-in for the phone's Windows.ApplicationModel.Background.BackgroundTaskRegistration (Windows Runtime): the app's registered tasks,
// kept in the app's data folder (BackgroundTasks.txt, a line "id|name|entry point" each), so its tasks and its later runs see them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhoneHostRuntime;
using Windows.Storage;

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
                    // The same registration object as long as the task stays registered, so its events reach the app.
                    Dictionary<Guid, IBackgroundTaskRegistration> all = new Dictionary<Guid, IBackgroundTaskRegistration>();
                    foreach (string[] fields in Stored().Select(line => line.Split('|')))
                    {
                        IBackgroundTaskRegistration known;
                        Guid id = Guid.Parse(fields[0]);
                        all[id] = Registered.TryGetValue(id, out known) ? known : new BackgroundTaskRegistration(fields[1], fields[2], null) { TaskId = id };
                    }
                    Registered.Clear();
                    foreach (KeyValuePair<Guid, IBackgroundTaskRegistration> task in all) Registered.Add(task.Key, task.Value);
                    return all;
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
                File.WriteAllLines(StoreFile, Stored().Where(line => !line.StartsWith(TaskId + "|")));
            }
            WindowsRecords.Add("BackgroundTask", "unregistered " + Name);
        }

        internal static void Add(BackgroundTaskRegistration registration)
        {
            lock (Registered)
            {
                Registered.Add(registration.TaskId, registration);
                Directory.CreateDirectory(AppDataLocation.Root);
                File.AppendAllLines(StoreFile, new[] { registration.TaskId + "|" + registration.Name + "|" + registration.TaskEntryPoint });
            }
            WindowsRecords.Add("BackgroundTask", "registered " + registration.Name + " -> " + registration.TaskEntryPoint + " on " + registration.Trigger);
        }

        private static string StoreFile
        {
            get { return Path.Combine(AppDataLocation.Root, "BackgroundTasks.txt"); }
        }

        private static string[] Stored()
        {
            return File.Exists(StoreFile) ? File.ReadAllLines(StoreFile) : new string[0];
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
