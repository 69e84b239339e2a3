// Stands in for the phone's System.Windows.Media.Animation.PowerEase (Silverlight).
namespace System.Windows.Media.Animation
{
    public class PowerEase : EasingFunctionBase
    {
        public double Power { get; set; } = 2.0;
        protected override double EaseInCore(double t) { return System.Math.Pow(t, System.Math.Max(0.0, Power)); }
    }
}
