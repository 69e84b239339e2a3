// Stands in for the phone's System.Windows.Media.CompositeTransform (Silverlight): scale, skew, rotate, then translate.
namespace System.Windows.Media
{
    public sealed class CompositeTransform : Transform
    {
        public static readonly DependencyProperty CenterXProperty = DependencyProperty.Register("CenterX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(0.0));
        public static readonly DependencyProperty CenterYProperty = DependencyProperty.Register("CenterY", typeof(double), typeof(CompositeTransform), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty SkewXProperty = DependencyProperty.Register("SkewX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(0.0));
        public static readonly DependencyProperty SkewYProperty = DependencyProperty.Register("SkewY", typeof(double), typeof(CompositeTransform), new PropertyMetadata(0.0));
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register("Rotation", typeof(double), typeof(CompositeTransform), new PropertyMetadata(0.0));
        public static readonly DependencyProperty TranslateXProperty = DependencyProperty.Register("TranslateX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(0.0));
        public static readonly DependencyProperty TranslateYProperty = DependencyProperty.Register("TranslateY", typeof(double), typeof(CompositeTransform), new PropertyMetadata(0.0));

        public double CenterX { get { return (double)GetValue(CenterXProperty); } set { SetValue(CenterXProperty, value); } }
        public double CenterY { get { return (double)GetValue(CenterYProperty); } set { SetValue(CenterYProperty, value); } }
        public double ScaleX { get { return (double)GetValue(ScaleXProperty); } set { SetValue(ScaleXProperty, value); } }
        public double ScaleY { get { return (double)GetValue(ScaleYProperty); } set { SetValue(ScaleYProperty, value); } }
        public double SkewX { get { return (double)GetValue(SkewXProperty); } set { SetValue(SkewXProperty, value); } }
        public double SkewY { get { return (double)GetValue(SkewYProperty); } set { SetValue(SkewYProperty, value); } }
        public double Rotation { get { return (double)GetValue(RotationProperty); } set { SetValue(RotationProperty, value); } }
        public double TranslateX { get { return (double)GetValue(TranslateXProperty); } set { SetValue(TranslateXProperty, value); } }
        public double TranslateY { get { return (double)GetValue(TranslateYProperty); } set { SetValue(TranslateYProperty, value); } }

        internal override Matrix Value
        {
            get
            {
                Matrix m = new Matrix(1, 0, 0, 1, -CenterX, -CenterY);
                m = Matrix.Multiply(m, new Matrix(ScaleX, 0, 0, ScaleY, 0, 0));
                m = Matrix.Multiply(m, new Matrix(1, Math.Tan(SkewY * Math.PI / 180.0), Math.Tan(SkewX * Math.PI / 180.0), 1, 0, 0));
                double r = Rotation * Math.PI / 180.0;
                m = Matrix.Multiply(m, new Matrix(Math.Cos(r), Math.Sin(r), -Math.Sin(r), Math.Cos(r), 0, 0));
                return Matrix.Multiply(m, new Matrix(1, 0, 0, 1, CenterX + TranslateX, CenterY + TranslateY));
            }
        }
    }
}
