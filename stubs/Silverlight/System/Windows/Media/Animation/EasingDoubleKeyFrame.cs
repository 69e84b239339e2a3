// Stands in for the phone's System.Windows.Media.Animation.EasingDoubleKeyFrame (Silverlight).
namespace System.Windows.Media.Animation
{
    public sealed class EasingDoubleKeyFrame : DoubleKeyFrame
    {
        public EasingDoubleKeyFrame() { }

        public static readonly DependencyProperty EasingFunctionProperty = DependencyProperty.Register("EasingFunction", typeof(IEasingFunction), typeof(EasingDoubleKeyFrame), new PropertyMetadata(null));

        public IEasingFunction EasingFunction { get { return (IEasingFunction)GetValue(EasingFunctionProperty); } set { SetValue(EasingFunctionProperty, value); } }
    }
}
