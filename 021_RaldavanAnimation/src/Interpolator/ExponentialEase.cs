using System;
using System.Windows.Media.Animation;

namespace Raldavan.Animation.Interpolator
{
    /// <summary>
    /// Ease in interpolator based on an exponetial easing function.
    /// </summary>
    public class ExponentialEaseInInterpolator : RuntimeInterpolator
    {
        /// <summary>
        /// Gets or sets the Exponent.
        /// </summary>
        public double Exponent { get; set; }

        /// <summary>
        /// Creates the easing function.
        /// </summary>
        protected override EasingFunctionBase  createEasingFunction()
        {
 	        // Exponent is copied into the ease once; because the ease is cached, later changes to
 	        // Exponent are ignored.
 	        ExponentialEase ease = new ExponentialEase();
            ease.Exponent = Exponent;
            ease.EasingMode = EasingMode.EaseIn;
            return ease;
        }

        /// <summary>
        /// Gets the normalized time for the specified interpolated value.
        /// </summary>
        /// <param name="interpolatedValue">The interpolated value.</param>
        public override double GetNormalizedTime(double interpolatedValue)
        {
            // Inverse of the ease-in curve (e^(E·t) − 1)/(e^E − 1): t = ln(v·(e^E − 1) + 1)/E.
            // With E = 1 and v = 0 this gives ln(1) = 0, and v = 1 gives ln(e) = 1. E = 0 divides
            // by zero.
            double x = Math.Log(interpolatedValue * Math.Pow(Math.E, Exponent) - interpolatedValue + 1) / Exponent;
            return x;
        }
    }
    /// <summary>
    /// An interpolator based on an exponetial ease in out function.
    /// </summary>
    public class ExponentialEaseInOutInterpolator : RuntimeInterpolator {
        /// <summary>
        /// Gets or sets the Exponent.
        /// </summary>
        public double Exponent { get; set; }

        /// <summary>
        /// Creates the easing function.
        /// </summary>
        protected override EasingFunctionBase createEasingFunction() {
            ExponentialEase ease = new ExponentialEase();
            ease.Exponent = Exponent;
            ease.EasingMode = EasingMode.EaseInOut;
            return ease;
        }
    }

    /// <summary>
    /// Ease out interpolator based on an exponential easing function.
    /// </summary>
    public class ExponentialEaseOutInterpolator : RuntimeInterpolator {
        /// <summary>
        /// Gets or sets the Exponent.
        /// </summary>
        public double Exponent { get; set; }

        /// <summary>
        /// Creates the easing function.
        /// </summary>
        protected override EasingFunctionBase createEasingFunction() {
            ExponentialEase ease = new ExponentialEase();
            ease.Exponent = Exponent;
            ease.EasingMode = EasingMode.EaseOut;
            return ease;
        }
        /// <summary>
        /// Gets the normalized time for the specified interpolated value.
        /// </summary>
        /// <param name="interpolatedValue">The interpolated value.</param>
        public override double GetNormalizedTime(double interpolatedValue) {
            // Inverse of the ease-out curve, the mirror of ease-in: t = 1 − ln((1 − v)(e^E − 1) +
            // 1)/E. With v = 1, ln(1) = 0, so t = 1; with v = 0, ln(e^E) = E, so t = 0.
            double x = 1 -  Math.Log( (1-interpolatedValue) * (Math.Pow(Math.E, Exponent) - 1) + 1, Math.E)  / Exponent;
            return x;
        }
    }
}
