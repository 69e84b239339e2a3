// Stands in for the phone's System.Windows.Input.GestureEventArgs (Tap, DoubleTap, Hold).
namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
        private readonly Point position;

        public GestureEventArgs() { }

        public GestureEventArgs(Point position) { this.position = position; }

        public bool Handled { get; set; }

        /// <summary>The touch point; relative to the element is the same point, as nothing is laid out.</summary>
        public Point GetPosition(UIElement relativeTo) { return position; }
    }
}
