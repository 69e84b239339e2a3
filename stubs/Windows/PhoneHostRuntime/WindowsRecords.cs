// Stands in for the phone's shell on the Windows.* side: what the phone would do outside the app
// (launch a URI or file, show a toast, a tile or a badge, register a background task) is recorded here.
// The host subscribes to Recorded (e.g. forwarding to HostRecords.Add) and prints it.
using System;
using System.Collections.Generic;

namespace PhoneHostRuntime
{
    public static class WindowsRecords
    {
        private static readonly List<string> all = new List<string>();

        // Raised with (kind, text) for each record.
        public static event Action<string, string> Recorded;

        public static IList<string> All
        {
            get { lock (all) { return all.ToArray(); } }
        }

        internal static void Add(string kind, string text)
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
    }
}
