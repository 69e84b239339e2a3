// Stands in for the phone's System.Windows.Input.MouseEventArgs (Silverlight).
namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs
    {
        private readonly Point position;

        public MouseEventArgs() { }

        public MouseEventArgs(Point position) { this.position = position; }

        public Point GetPosition(UIElement relativeTo) { return position; }
    }
}
