// Replaces the Google Analytics SDK's AnalyticsEngine: one Tracker per tracking id.
using System.Collections.Generic;

namespace GoogleAnalytics
{
    public sealed class AnalyticsEngine
    {
        private static readonly AnalyticsEngine _current = new AnalyticsEngine();
        private readonly Dictionary<string, Tracker> _trackers = new Dictionary<string, Tracker>();

        private AnalyticsEngine()
        {
        }

        public static AnalyticsEngine Current
        {
            get { return _current; }
        }

        public Tracker GetTracker(string propertyId)
        {
            lock (_trackers)
            {
                Tracker tracker;
                if (!_trackers.TryGetValue(propertyId ?? string.Empty, out tracker))
                {
                    tracker = new Tracker(propertyId);
                    _trackers.Add(propertyId ?? string.Empty, tracker);
                }
                return tracker;
            }
        }
    }
}
