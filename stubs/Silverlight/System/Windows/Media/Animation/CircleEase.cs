// Stands in for the phone's System.Windows.Media.Animation.CircleEase (Silverlight).
namespace System.Windows.Media.Animation
{
    public class CircleEase : EasingFunctionBase
    {

        protected override double EaseInCore(double t) { return 1.0 - System.Math.Sqrt(1.0 - t * t); }
    }
}
