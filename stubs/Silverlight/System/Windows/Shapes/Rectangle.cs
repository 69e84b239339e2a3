// Stands in for the phone's System.Windows.Shapes.Rectangle (Silverlight).
namespace System.Windows.Shapes
{
    public sealed class Rectangle : Shape
    {
        public static readonly DependencyProperty RadiusXProperty = DependencyProperty.Register("RadiusX", typeof(double), typeof(Rectangle), new PropertyMetadata(0.0));
        public static readonly DependencyProperty RadiusYProperty = DependencyProperty.Register("RadiusY", typeof(double), typeof(Rectangle), new PropertyMetadata(0.0));

        public Rectangle() { Stretch = System.Windows.Media.Stretch.Fill; }

        public double RadiusX { get { return (double)GetValue(RadiusXProperty); } set { SetValue(RadiusXProperty, value); } }
        public double RadiusY { get { return (double)GetValue(RadiusYProperty); } set { SetValue(RadiusYProperty, value); } }
    }
}
