// Replaces the Google Analytics SDK's Tracker: the hits of one tracking id (screen views and events) are kept in
// Hits and printed; nothing is sent.
using System;
using System.Collections.Generic;

namespace GoogleAnalytics
{
    public sealed class Tracker
    {
        private readonly List<string> _hits = new List<string>();

        internal Tracker(string trackingId)
        {
            TrackingId = trackingId;
        }

        public string TrackingId { get; private set; }

        public IList<string> Hits
        {
            get
            {
                lock (_hits)
                {
                    return _hits.ToArray();
                }
            }
        }

        public void SendView(string screenName)
        {
            Keep("screenview cd=" + screenName);
        }

        public void SendEvent(string category, string action, string label, long value)
        {
            Keep("event ec=" + category + " ea=" + action + " el=" + label + " ev=" + value);
        }

        private void Keep(string hit)
        {
            lock (_hits)
            {
                _hits.Add(hit);
            }
            Console.WriteLine("[google-analytics " + TrackingId + "] " + hit);
        }
    }
}
