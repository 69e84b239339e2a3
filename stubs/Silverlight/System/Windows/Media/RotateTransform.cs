// Stands in for the phone's System.Windows.Media.RotateTransform (Silverlight).
namespace System.Windows.Media
{
    public sealed class RotateTransform : Transform
    {
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(RotateTransform), new PropertyMetadata(0.0));
        public static readonly DependencyProperty CenterXProperty = DependencyProperty.Register("CenterX", typeof(double), typeof(RotateTransform), new PropertyMetadata(0.0));
        public static readonly DependencyProperty CenterYProperty = DependencyProperty.Register("CenterY", typeof(double), typeof(RotateTransform), new PropertyMetadata(0.0));

        public double Angle { get { return (double)GetValue(AngleProperty); } set { SetValue(AngleProperty, value); } }
        public double CenterX { get { return (double)GetValue(CenterXProperty); } set { SetValue(CenterXProperty, value); } }
        public double CenterY { get { return (double)GetValue(CenterYProperty); } set { SetValue(CenterYProperty, value); } }

        internal override Matrix Value
        {
            get
            {
                double r = Angle * Math.PI / 180.0, c = Math.Cos(r), s = Math.Sin(r);
                return new Matrix(c, s, -s, c, CenterX - c * CenterX + s * CenterY, CenterY - s * CenterX - c * CenterY);
            }
        }
    }
}
