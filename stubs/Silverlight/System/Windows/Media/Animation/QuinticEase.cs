// Stands in for the phone's System.Windows.Media.Animation.QuinticEase (Silverlight).
namespace System.Windows.Media.Animation
{
    public class QuinticEase : EasingFunctionBase
    {

        protected override double EaseInCore(double t) { return t * t * t * t * t; }
    }
}
