// Stands in for the phone's System.Windows.Media.Geometry (Silverlight).
namespace System.Windows.Media
{
    public abstract class Geometry : DependencyObject
    {
        public static readonly DependencyProperty TransformProperty = DependencyProperty.Register("Transform", typeof(Transform), typeof(Geometry), new PropertyMetadata(null));

        public Transform Transform { get { return (Transform)GetValue(TransformProperty); } set { SetValue(TransformProperty, value); } }

        public virtual Rect Bounds { get { return Rect.Empty; } }
    }
}
