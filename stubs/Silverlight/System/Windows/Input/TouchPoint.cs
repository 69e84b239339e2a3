// Stands in for the phone's System.Windows.Input.TouchPoint (Silverlight).
namespace System.Windows.Input
{
    public sealed class TouchPoint
    {
        public TouchPoint(TouchDevice device, Point position, TouchAction action)
        {
            TouchDevice = device;
            Position = position;
            Action = action;
            Size = new Size(1, 1);
        }

        public TouchAction Action { get; private set; }
        public Point Position { get; private set; }
        public Size Size { get; private set; }
        public TouchDevice TouchDevice { get; private set; }
    }
}
