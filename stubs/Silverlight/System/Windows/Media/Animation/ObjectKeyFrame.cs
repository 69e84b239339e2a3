// Stands in for the phone's System.Windows.Media.Animation.ObjectKeyFrame (Silverlight).
namespace System.Windows.Media.Animation
{
    public abstract class ObjectKeyFrame : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(ObjectKeyFrame), new PropertyMetadata(null));
        public static readonly DependencyProperty KeyTimeProperty = DependencyProperty.Register("KeyTime", typeof(KeyTime), typeof(ObjectKeyFrame), new PropertyMetadata(new KeyTime()));

        protected ObjectKeyFrame() { }

        public object Value { get { return GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public KeyTime KeyTime { get { return (KeyTime)GetValue(KeyTimeProperty); } set { SetValue(KeyTimeProperty, value); } }
    }
}
