using System.Windows.Media.Animation;

namespace Raldavan.Animation.Interpolator
{
    /// <summary>
    /// Base class for interpolators.
    /// </summary>
    public abstract class InterpolatorBase
    {
        /// <summary>
        /// Gets or sets the frame rate for calculations.
        /// </summary>
        /// <remarks>
        /// It's a nullable, so you cen disable the frame rate for the interpolator,
        /// If you want an animation which is smoothed by this interpolator run on the frame rate,
        /// it you need to animate this property of a rate, which matches the frame rate.
        /// If you want to combine it with a DiscreeAnimation and you had a full number of frames
        /// before, you have to animate the whole animation to fullnumber*fps-1 (if the second step
        /// is acutally a half frame, too). Otherwise the result will be totaly wrong.
        /// </remarks>
        public int? FramePerSeconds { get; set; }

        /// <summary>
        /// Gets the interpolated value depending on the normalized time.
        /// </summary>
        /// <param name="normalizedTime">The normalized time.</param>
        /// <remarks>
        /// The argument is typical between 0 and 1, but it might be
        /// smaller or bigger. If the normalized animation time can get
        /// bigger than 1 or smaller than 0, these values returned by the
        /// class must extrapolate meaningfull based on the data jeopardized
        /// to this class (eg. by holding single easing functions.
        /// </remarks>
        public abstract double GetInterpolatedValue(double normalizedTime);

        /// <summary>
        /// Gets the normalized time for the specified interpolated value.
        /// </summary>
        /// <param name="interpolatedValue">The interpolated value.</param>
        /// <remarks>
        /// If this mapping is not defined for the interpolated value, the
        /// interpolator returns value small than 0  (typical -1). If a value
        /// is returned, it must match normalizedTime=GetInterplated(GetNormalized(value)).
        /// </remarks>
        public virtual double GetNormalizedTime(double interpolatedValue)
        {
            // Returning a negative value means the inverse mapping is undefined; callers must
            // treat any result below 0 as "not available" rather than as a time.
            return -1;
        }
    }
}
