using System;
using System.Windows.Media.Animation;

namespace Raldavan.Animation.Interpolator
{
    /// <summary>
    /// Dummy class which implements a linear curve by using a power ease out with power 1.
    /// </summary>
    public class LinearInterpolator : RuntimeInterpolator
    {
        /// <summary>
        /// Creates the easing function.
        /// </summary>
        protected override EasingFunctionBase createEasingFunction()
        {
 	        // A power ease with power 1 is a straight line; the class relies
 	        // on it and on the matching inverse below.
 	        PowerEase ease = new PowerEase();
            ease.Power = 1;
            ease.EasingMode = EasingMode.EaseOut;
            return ease;
        }

        /// <summary>
        /// Gets the normalized time for the specified interpolated value.
        /// </summary>
        /// <param name="interpolatedValue">The interpolated value.</param>
        public override double GetNormalizedTime(double interpolatedValue)
        {
            // This is the power ease-out inverse with power fixed at 1: t = v.
            double x = interpolatedValue;
            return x;
        }
    }
}
