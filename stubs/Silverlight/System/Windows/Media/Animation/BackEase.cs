// Stands in for the phone's System.Windows.Media.Animation.BackEase (Silverlight).
namespace System.Windows.Media.Animation
{
    public class BackEase : EasingFunctionBase
    {
        public double Amplitude { get; set; } = 1.0;
        protected override double EaseInCore(double t) { return t * t * t - t * Amplitude * System.Math.Sin(System.Math.PI * t); }
    }
}
