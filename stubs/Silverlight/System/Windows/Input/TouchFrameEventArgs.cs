// Stands in for the phone's System.Windows.Input.TouchFrameEventArgs (Silverlight): one frame's touch points.
using System.Collections.Generic;

namespace System.Windows.Input
{
    public sealed class TouchFrameEventArgs : EventArgs
    {
        private readonly List<TouchPoint> points;

        public TouchFrameEventArgs(IEnumerable<TouchPoint> points, int timestamp)
        {
            this.points = new List<TouchPoint>(points);
            Timestamp = timestamp;
        }

        public int Timestamp { get; private set; }

        public TouchPointCollection GetTouchPoints(UIElement relativeTo)
        {
            TouchPointCollection result = new TouchPointCollection();
            foreach (TouchPoint p in points) result.Add(p);
            return result;
        }

        public TouchPoint GetPrimaryTouchPoint(UIElement relativeTo) { return points.Count > 0 ? points[0] : null; }

        public void SuspendMousePromotionUntilTouchUp() { }
    }
}
