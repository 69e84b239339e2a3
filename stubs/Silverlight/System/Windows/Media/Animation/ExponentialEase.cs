// Stands in for the phone's System.Windows.Media.Animation.ExponentialEase (Silverlight).
namespace System.Windows.Media.Animation
{
    public class ExponentialEase : EasingFunctionBase
    {
        public double Exponent { get; set; } = 2.0;
        protected override double EaseInCore(double t) { return Exponent == 0 ? t : (System.Math.Exp(Exponent * t) - 1.0) / (System.Math.Exp(Exponent) - 1.0); }
    }
}
