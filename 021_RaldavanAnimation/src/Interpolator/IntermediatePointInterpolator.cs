namespace Raldavan.Animation.Interpolator
{
    /// <summary>
    /// Proxy interpolator which allows to add intermediate points.
    /// </summary>
    public class IntermediatePointInterpolator : InterpolatorBase
    {
        /// <summary>
        /// Gets the base interpolator instance.
        /// </summary>
        public InterpolatorBase BaseInterpolator { get; private set; }
        /// <summary>
        /// Gets the intermediate points.
        /// </summary>
        public double[] IntermediatePoints { get; private set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="IntermediatePointInterpolator"/> class.
        /// </summary>
        /// <param name="baseInterpolator">The base interpolator.</param>
        /// <param name="intermediatePoints">The intermediate points.</param>
        public IntermediatePointInterpolator(InterpolatorBase baseInterpolator,params double[] intermediatePoints)
        {
            // The points are stored as given; a params call with no extra arguments yields an
            // empty array, not null.
            BaseInterpolator = baseInterpolator;
            IntermediatePoints = intermediatePoints;
        }

        
        /// <summary>
        /// Gets the interpolated value depending on the normalized time.
        /// </summary>
        /// <param name="normalizedTime">The normalized time.</param>
        public override double GetInterpolatedValue(double normalizedTime)
        {
            // Both mappings delegate to the base interpolator unchanged, so the stored
            // intermediate points do not affect either result.
            return BaseInterpolator.GetInterpolatedValue(normalizedTime);
        }

        /// <summary>
        /// Gets the normalized time for the specified interpolated value.
        /// </summary>
        /// <param name="interpolatedValue">The interpolated value.</param>
        public override double GetNormalizedTime(double interpolatedValue)
        {
            return BaseInterpolator.GetNormalizedTime(interpolatedValue);
        }

    }
}
