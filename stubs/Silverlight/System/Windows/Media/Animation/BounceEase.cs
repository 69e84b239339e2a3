// Stands in for the phone's System.Windows.Media.Animation.BounceEase (Silverlight).
namespace System.Windows.Media.Animation
{
    public class BounceEase : EasingFunctionBase
    {
        public int Bounces { get; set; } = 3;
        public double Bounciness { get; set; } = 2.0;
        protected override double EaseInCore(double t) { double b = System.Math.Max(1.001, Bounciness); int n = System.Math.Max(0, Bounces); double p = 1.0 - System.Math.Pow(b, n); double total = p / (1.0 - b) + System.Math.Pow(b, n) * 0.5; double x = t * total; double bounce = System.Math.Floor(System.Math.Log(-x * (1.0 - b) + 1.0, b)); double start = (1.0 - System.Math.Pow(b, bounce)) / ((1.0 - b) * total); double end = (1.0 - System.Math.Pow(b, bounce + 1)) / ((1.0 - b) * total); double mid = (start + end) * 0.5; double half = mid - start; double amp = System.Math.Pow(1.0 / b, n - bounce); return (-amp / (half * half)) * (t - mid) * (t - mid) + amp; }
    }
}
