// Stands in for the phone's System.Windows.Media.Animation.KeySpline (Silverlight).
namespace System.Windows.Media.Animation
{
    public sealed class KeySpline : DependencyObject
    {
        public KeySpline() { ControlPoint2 = new Point(1, 1); }

        public Point ControlPoint1 { get; set; }
        public Point ControlPoint2 { get; set; }
    }
}
