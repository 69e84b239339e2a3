// Part of the replacement for the usage-analytics SDK: what the SDK would send is kept here and printed; nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nokia.Analytics
{
    internal static class AnalyticsRecorder
    {
        private static readonly List<string> _records = new List<string>();

        public static IList<string> Records
        {
            get
            {
                lock (_records)
                {
                    return _records.ToList();
                }
            }
        }

        public static void Record(string kind, string screen, string name, IDictionary<string, object> parameters)
        {
            string text = "[analytics] " + kind + " screen=" + screen + (name == null ? "" : " event=" + name);
            if (parameters != null && parameters.Count > 0)
            {
                text += " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            }
            lock (_records)
            {
                _records.Add(text);
            }
            Console.WriteLine(text);
        }
    }
}
