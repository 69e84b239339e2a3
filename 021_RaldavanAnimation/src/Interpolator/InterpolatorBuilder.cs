using System.Windows.Media.Animation;

namespace Raldavan.Animation.Interpolator
{
    /// <summary>
    /// Provides a default interpolator.
    /// </summary>
    public static class InterpolatorBuilder
    {
        /// <summary>
        /// The default is created lazily, not through InterpolatorFactory, so it is a separate
        /// instance from any pooled exponent-5 interpolator.
        /// </summary>
        private static InterpolatorBase defaultInterpolator;
        /// <summary>
        /// Gets  the default interpolator: This is an instance of the <see cref="ExponentialEaseOutInterpolator"/>.
        /// </summary>
        public static InterpolatorBase DefaultInterpolator 
        {
            get
            {
                if (defaultInterpolator == null) {
                    // An exponent of 5 gives a steep ease-out, and its GetNormalizedTime inverse
                    // is available.
                    defaultInterpolator = new ExponentialEaseOutInterpolator { Exponent = 5 };
                }
                return defaultInterpolator;
            }
        }
    }
}
