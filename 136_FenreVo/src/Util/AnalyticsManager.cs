using System;
using System.Collections.Generic;

namespace FenreVo.Util
{
    /// <summary>
    /// The app's usage events: a session is started at launch and each tracked event is kept, in order, for the
    /// session. No analytics service is named by the app, so nothing is sent.
    /// </summary>
    public class AnalyticsManager
    {
        private static AnalyticsManager _instance;

        public static AnalyticsManager Instance
        {
            get
            {
                if (_instance == null) _instance = new AnalyticsManager();
                return _instance;
            }
        }

        private readonly List<AnalyticsTrackingEvent> _events = new List<AnalyticsTrackingEvent>();

        public DateTime SessionStart { get; private set; }

        public IList<AnalyticsTrackingEvent> Events { get { return _events; } }

        public void StartSession()
        {
            SessionStart = DateTime.Now;
            _events.Clear();
        }

        public void TrackEvent(AnalyticsTrackingEvent trackingEvent)
        {
            _events.Add(trackingEvent);
        }
    }

    public class AnalyticsTrackingEvent
    {
        public string EventName { get; set; }
        public bool IsTimed { get; set; }
        public List<AnalyticsParam> EventParameters { get; set; }
    }

    public class AnalyticsParam
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
