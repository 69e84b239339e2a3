// Stands in for the phone's System.Windows.Media.Animation.CubicEase (Silverlight).
namespace System.Windows.Media.Animation
{
    public class CubicEase : EasingFunctionBase
    {

        protected override double EaseInCore(double t) { return t * t * t; }
    }
}
