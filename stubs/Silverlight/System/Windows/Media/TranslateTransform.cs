// Stands in for the phone's System.Windows.Media.TranslateTransform (Silverlight).
namespace System.Windows.Media
{
    public sealed class TranslateTransform : Transform
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(TranslateTransform), new PropertyMetadata(0.0));
        public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(TranslateTransform), new PropertyMetadata(0.0));

        public double X { get { return (double)GetValue(XProperty); } set { SetValue(XProperty, value); } }
        public double Y { get { return (double)GetValue(YProperty); } set { SetValue(YProperty, value); } }

        internal override Matrix Value { get { return new Matrix(1, 0, 0, 1, X, Y); } }
    }
}
