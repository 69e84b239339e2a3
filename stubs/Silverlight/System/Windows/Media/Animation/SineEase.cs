// Stands in for the phone's System.Windows.Media.Animation.SineEase (Silverlight).
namespace System.Windows.Media.Animation
{
    public class SineEase : EasingFunctionBase
    {

        protected override double EaseInCore(double t) { return 1.0 - System.Math.Sin(System.Math.PI * 0.5 * (1.0 - t)); }
    }
}
