// Stands in for the phone's System.Windows.Media.Animation.DoubleKeyFrame (Silverlight).
namespace System.Windows.Media.Animation
{
    public abstract class DoubleKeyFrame : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(DoubleKeyFrame), new PropertyMetadata(0.0));
        public static readonly DependencyProperty KeyTimeProperty = DependencyProperty.Register("KeyTime", typeof(KeyTime), typeof(DoubleKeyFrame), new PropertyMetadata(new KeyTime()));

        protected DoubleKeyFrame() { }

        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public KeyTime KeyTime { get { return (KeyTime)GetValue(KeyTimeProperty); } set { SetValue(KeyTimeProperty, value); } }
    }
}
