// Stands in for the phone's System.Windows.Media.Animation.QuarticEase (Silverlight).
namespace System.Windows.Media.Animation
{
    public class QuarticEase : EasingFunctionBase
    {

        protected override double EaseInCore(double t) { return t * t * t * t; }
    }
}
