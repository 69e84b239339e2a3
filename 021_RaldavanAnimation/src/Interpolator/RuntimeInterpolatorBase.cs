using System.Windows.Media.Animation;

namespace Raldavan.Animation.Interpolator {
    /// <summary>
    /// Abstract class for runtime interpolators based on the <see cref="EasingFunctionBase"/>.
    /// These interpolators may need the runtime environment to create the easing function 
    /// the first time GetInterpolatedValue or GetEasingFunction is called.
    /// </summary>
    public abstract class RuntimeInterpolator : InterpolatorBase {
        /// <summary>
        /// Caches the instance of the easing function
        /// </summary>
        protected EasingFunctionBase easingFunction;
        /// <summary>
        /// This method is called internal, when the easing function is needed the first time to create an instance.
        /// </summary>
        protected abstract EasingFunctionBase createEasingFunction();
        /// <summary>
        /// Gets the easing function. This property tries to create the easing function, if the getter is called the 
        /// first time.
        /// </summary>
        /// <exception cref="System.Runtime.InteropServices.COMException">If the easing function cannot be created, because the runtime is needed,
        /// or if it cannot be created at all, this exception might occur.</exception>
        public virtual EasingFunctionBase GetEasingFunction() {
            // The easing function is created on the first request and then reused, so changing
            // Exponent or Power after that first call has no effect on this instance.
            if (easingFunction == null) {
                // Creation may need the runtime environment and can throw; a failure leaves the
                // cache null, so the next call tries again.
                easingFunction = createEasingFunction();
            }
            return easingFunction;
        }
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
        public override double GetInterpolatedValue(double normalizedTime) {
            // Values outside 0..1 are passed straight to the easing function, so extrapolation is
            // whatever that function yields.
            return GetEasingFunction().Ease(normalizedTime);
        }
    }
    /// <summary>
    /// Abstract class for a circle interpolator
    /// </summary>
    public abstract class CircleInterpolatorBase : RuntimeInterpolator {
        /// <summary>
        /// Caches the easing mode
        /// </summary>
        protected EasingMode easingMode;

        /// <summary>
        /// Creates the specialized circle easing function
        /// </summary>
        protected abstract EasingFunctionBase CreateCircleEase();

        /// <summary>
        /// Initializes a new instance of the <see cref="CircleInterpolatorBase"/> class.
        /// </summary>
        /// <param name="easingMode">The easing mode.</param>
        public CircleInterpolatorBase(EasingMode easingMode) {
            // The stored mode is not read by the circle subclasses shown; each sets its own
            // EasingMode directly when it builds the ease.
            this.easingMode = easingMode;
        }

        /// <summary>
        /// Creates the easing function.
        /// </summary>
        protected override EasingFunctionBase createEasingFunction() {
            // Indirection lets each subclass choose the concrete CircleEase configuration while
            // the base keeps the caching.
            return CreateCircleEase();
        }
    }

    /// <summary>
    /// An interpolator based on a circle ease in function.
    /// </summary>
    public class CircleEaseInInterpolator : CircleInterpolatorBase {
        /// <summary>
        /// Initializes a new instance of the <see cref="CircleEaseInInterpolator"/> class.
        /// </summary>
        public CircleEaseInInterpolator() : base(EasingMode.EaseIn) { }

        /// <summary>
        /// Creates the circle ease.
        /// </summary>
        protected override EasingFunctionBase CreateCircleEase() {
            CircleEase ease = new CircleEase();
            ease.EasingMode = EasingMode.EaseIn;
            return ease;
        }
    }

    /// <summary>
    /// An interpolator based on a circle ease in and out function.
    /// </summary>
    public class CircleEaseInOutInterpolator : CircleInterpolatorBase {
        /// <summary>
        /// Initializes a new instance of the <see cref="CircleEaseInOutInterpolator"/> class.
        /// </summary>
        public CircleEaseInOutInterpolator() : base(EasingMode.EaseInOut) { }

        /// <summary>
        /// Creates the circle ease.
        /// </summary>
        protected override EasingFunctionBase CreateCircleEase() {
            CircleEase ease = new CircleEase();
            ease.EasingMode = EasingMode.EaseInOut;
            return ease;
        }
    }

    /// <summary>
    /// An interpolator based on a circle ease out function.
    /// </summary>
    public class CircleEaseOutInterpolator : CircleInterpolatorBase {
        /// <summary>
        /// Initializes a new instance of the <see cref="CircleEaseOutInterpolator"/> class.
        /// </summary>
        public CircleEaseOutInterpolator() : base(EasingMode.EaseOut) { }

        /// <summary>
        /// Creates the circle ease.
        /// </summary>
        protected override EasingFunctionBase CreateCircleEase() {
            CircleEase ease = new CircleEase();
            ease.EasingMode = EasingMode.EaseOut;
            return ease;
        }
    }
}
