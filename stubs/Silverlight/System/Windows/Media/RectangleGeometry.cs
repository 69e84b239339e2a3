// Stands in for the phone's System.Windows.Media.RectangleGeometry (Silverlight).
namespace System.Windows.Media
{
    public sealed class RectangleGeometry : Geometry
    {
        public static readonly DependencyProperty RectProperty = DependencyProperty.Register("Rect", typeof(Rect), typeof(RectangleGeometry), new PropertyMetadata(new Rect()));
        public static readonly DependencyProperty RadiusXProperty = DependencyProperty.Register("RadiusX", typeof(double), typeof(RectangleGeometry), new PropertyMetadata(0.0));
        public static readonly DependencyProperty RadiusYProperty = DependencyProperty.Register("RadiusY", typeof(double), typeof(RectangleGeometry), new PropertyMetadata(0.0));

        public Rect Rect { get { return (Rect)GetValue(RectProperty); } set { SetValue(RectProperty, value); } }
        public double RadiusX { get { return (double)GetValue(RadiusXProperty); } set { SetValue(RadiusXProperty, value); } }
        public double RadiusY { get { return (double)GetValue(RadiusYProperty); } set { SetValue(RadiusYProperty, value); } }

        public override Rect Bounds { get { return Rect; } }
    }
}
