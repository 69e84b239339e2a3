// Stands in for the phone's System.Windows.Media.Brush (Silverlight).
namespace System.Windows.Media
{
    public class Brush : DependencyObject
    {
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(Brush), new PropertyMetadata(1.0));
        public static readonly DependencyProperty TransformProperty = DependencyProperty.Register("Transform", typeof(Transform), typeof(Brush), new PropertyMetadata(null));
        public static readonly DependencyProperty RelativeTransformProperty = DependencyProperty.Register("RelativeTransform", typeof(Transform), typeof(Brush), new PropertyMetadata(null));

        protected Brush() { }

        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public Transform Transform { get { return (Transform)GetValue(TransformProperty); } set { SetValue(TransformProperty, value); } }
        public Transform RelativeTransform { get { return (Transform)GetValue(RelativeTransformProperty); } set { SetValue(RelativeTransformProperty, value); } }
    }
}
