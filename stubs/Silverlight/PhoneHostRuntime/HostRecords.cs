// Stands in for the phone's shell: what the phone would show outside the app (launchers, choosers,
// message boxes, toasts, tiles) is recorded here, and the host prints it.
using System;
using System.Collections.Generic;

namespace PhoneHostRuntime
{
    public static class HostRecords
    {
        private static readonly List<string> all = new List<string>();

        // Raised with (kind, text) for each record.
        public static event Action<string, string> Recorded;

        // The host's answer to what the phone asks the user (a chooser, a message box), by its kind; null
        // when the user gives none (a chooser then answers Cancel).
        public static Func<string, object> Answer { get; set; }

        public static IList<string> All
        {
            get { lock (all) { return all.ToArray(); } }
        }

        public static void Add(string kind, string text)
        {
            lock (all)
            {
                all.Add(kind + ": " + text);
            }
            Action<string, string> handler = Recorded;
            if (handler != null)
            {
                handler(kind, text);
            }
        }

        public static void Clear()
        {
            lock (all) { all.Clear(); }
        }
    }
}
