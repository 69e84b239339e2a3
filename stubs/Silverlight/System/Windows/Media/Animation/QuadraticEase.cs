// Stands in for the phone's System.Windows.Media.Animation.QuadraticEase (Silverlight).
namespace System.Windows.Media.Animation
{
    public class QuadraticEase : EasingFunctionBase
    {

        protected override double EaseInCore(double t) { return t * t; }
    }
}
