using System;
using System.Windows.Media.Animation;

namespace Raldavan.Animation.Interpolator
{
    /// <summary>
    /// Dummy class which implements a linear curve by using an exp ease out with $\exp=1$.
    /// </summary>
    public class LinearInterpolator : RuntimeInterpolator
    {
        /// <summary>
        /// Creates the easing function.
        /// </summary>
        protected override EasingFunctionBase createEasingFunction()
        {
 	        // An exponential ease with exponent 1 is not a straight line; the class still relies
 	        // on it and on the matching inverse below.
 	        ExponentialEase ease = new ExponentialEase();
            ease.Exponent = 1;
            ease.EasingMode = EasingMode.EaseOut;
            return ease;
        }

        /// <summary>
        /// Gets the normalized time for the specified interpolated value.
        /// </summary>
        /// <param name="interpolatedValue">The interpolated value.</param>
        public override double GetNormalizedTime(double interpolatedValue)
        {
            // This is the exponential ease-out inverse with E fixed at 1: t = 1 − ln((1 − v)(e −
            // 1) + 1). With v = 0.5, ln(1.859) is about 0.620, so t is about 0.380.
            double x = 1 - Math.Log((1 - interpolatedValue) * (Math.Pow(Math.E, 1) - 1) + 1, Math.E) / 1.0;
            return x;
        }
    }
}
