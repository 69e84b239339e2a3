// Stands in for the maps SDK's Nokia.Maps.OneWorld traffic flows: what the traffic layer shows and how often it refreshes.
using System;

namespace Nokia.Maps.OneWorld.Flows
{
    [Flags]
    public enum ContentType
    {
        None = 0,
        Flow = 1,
        Incidents = 2,
        All = Flow | Incidents
    }

    public class TrafficFlow
    {
        public ContentType Content { get; set; }
        public TimeSpan UpdateInterval { get; set; }
        public bool IsEnabled { get; set; }
    }
}
