// Stands in for the phone's System.Windows.Media.Animation.EasingFunctionBase (Silverlight): EaseIn is the curve,
// EaseOut and EaseInOut are made from it.
namespace System.Windows.Media.Animation
{
    public abstract class EasingFunctionBase : DependencyObject, IEasingFunction
    {
        public static readonly DependencyProperty EasingModeProperty = DependencyProperty.Register("EasingMode", typeof(EasingMode), typeof(EasingFunctionBase), new PropertyMetadata(EasingMode.EaseOut));

        protected EasingFunctionBase() { }

        public EasingMode EasingMode { get { return (EasingMode)GetValue(EasingModeProperty); } set { SetValue(EasingModeProperty, value); } }

        public double Ease(double normalizedTime)
        {
            switch (EasingMode)
            {
                case EasingMode.EaseIn: return EaseInCore(normalizedTime);
                case EasingMode.EaseOut: return 1.0 - EaseInCore(1.0 - normalizedTime);
                default:
                    return normalizedTime < 0.5 ? EaseInCore(normalizedTime * 2.0) / 2.0 : (1.0 - EaseInCore((1.0 - normalizedTime) * 2.0)) / 2.0 + 0.5;
            }
        }

        protected abstract double EaseInCore(double normalizedTime);
    }
}
