// Stands in for the phone's System.Windows.Media.PlaneProjection (Silverlight): kept values, nothing is drawn.
namespace System.Windows.Media
{
    public sealed class PlaneProjection : Projection
    {
        public static readonly DependencyProperty RotationXProperty = DependencyProperty.Register("RotationX", typeof(double), typeof(PlaneProjection), new PropertyMetadata(0.0));
        public static readonly DependencyProperty RotationYProperty = DependencyProperty.Register("RotationY", typeof(double), typeof(PlaneProjection), new PropertyMetadata(0.0));
        public static readonly DependencyProperty RotationZProperty = DependencyProperty.Register("RotationZ", typeof(double), typeof(PlaneProjection), new PropertyMetadata(0.0));
        public static readonly DependencyProperty CenterOfRotationXProperty = DependencyProperty.Register("CenterOfRotationX", typeof(double), typeof(PlaneProjection), new PropertyMetadata(0.5));
        public static readonly DependencyProperty CenterOfRotationYProperty = DependencyProperty.Register("CenterOfRotationY", typeof(double), typeof(PlaneProjection), new PropertyMetadata(0.5));
        public static readonly DependencyProperty GlobalOffsetXProperty = DependencyProperty.Register("GlobalOffsetX", typeof(double), typeof(PlaneProjection), new PropertyMetadata(0.0));
        public static readonly DependencyProperty GlobalOffsetYProperty = DependencyProperty.Register("GlobalOffsetY", typeof(double), typeof(PlaneProjection), new PropertyMetadata(0.0));
        public static readonly DependencyProperty GlobalOffsetZProperty = DependencyProperty.Register("GlobalOffsetZ", typeof(double), typeof(PlaneProjection), new PropertyMetadata(0.0));

        public double RotationX { get { return (double)GetValue(RotationXProperty); } set { SetValue(RotationXProperty, value); } }
        public double RotationY { get { return (double)GetValue(RotationYProperty); } set { SetValue(RotationYProperty, value); } }
        public double RotationZ { get { return (double)GetValue(RotationZProperty); } set { SetValue(RotationZProperty, value); } }
        public double CenterOfRotationX { get { return (double)GetValue(CenterOfRotationXProperty); } set { SetValue(CenterOfRotationXProperty, value); } }
        public double CenterOfRotationY { get { return (double)GetValue(CenterOfRotationYProperty); } set { SetValue(CenterOfRotationYProperty, value); } }
        public double GlobalOffsetX { get { return (double)GetValue(GlobalOffsetXProperty); } set { SetValue(GlobalOffsetXProperty, value); } }
        public double GlobalOffsetY { get { return (double)GetValue(GlobalOffsetYProperty); } set { SetValue(GlobalOffsetYProperty, value); } }
        public double GlobalOffsetZ { get { return (double)GetValue(GlobalOffsetZProperty); } set { SetValue(GlobalOffsetZProperty, value); } }
    }
}
