// Stands in for the phone's System.Windows.Input.MouseButtonEventArgs (Silverlight).
namespace System.Windows.Input
{
    public class MouseButtonEventArgs : MouseEventArgs
    {
        public MouseButtonEventArgs() { }

        public MouseButtonEventArgs(Point position) : base(position) { }

        public bool Handled { get; set; }
    }
}
