// Stands in for the phone's System.Windows.Media.Animation.ElasticEase (Silverlight).
namespace System.Windows.Media.Animation
{
    public class ElasticEase : EasingFunctionBase
    {
        public int Oscillations { get; set; } = 3;
        public double Springiness { get; set; } = 3.0;
        protected override double EaseInCore(double t) { double s = System.Math.Max(0.0, Springiness); double e = s == 0 ? t : (System.Math.Exp(s * t) - 1.0) / (System.Math.Exp(s) - 1.0); return e * System.Math.Sin((2.0 * System.Math.PI * System.Math.Max(0, Oscillations) + System.Math.PI * 0.5) * t); }
    }
}
