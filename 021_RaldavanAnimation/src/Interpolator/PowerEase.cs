using System.Windows.Media.Animation;

namespace Raldavan.Animation.Interpolator
{
    /// <summary>
    /// Base class for runtime interpolators using a power ease.
    /// </summary>
    public abstract class PowerRuntimeInterpolatorBase : RuntimeInterpolator
    {
        /// <summary>
        /// Cache for the easing mode.
        /// </summary>
        protected EasingMode easingMode;

        /// <summary>
        /// Abstract method to create an instance of the power easing funtion.
        /// </summary>
        protected abstract EasingFunctionBase CreatePowerEase();

        /// <summary>
        /// Initializes a new instance of the <see cref="PowerRuntimeInterpolatorBase"/> class.
        /// </summary>
        /// <param name="easingMode">The easing mode.</param>
        public PowerRuntimeInterpolatorBase(EasingMode easingMode)
        {
            this.easingMode = easingMode;
        }

        /// <summary>
        /// Power defaults to 1 when it is never set; it is read only when the ease is first
        /// created.
        /// </summary>
        private double power = 1;

        /// <summary>
        /// Gets or sets the power of the easing funtion.
        /// </summary>
        public double Power 
        {
            get { return power; }
            set { power = value;  }
        }

        /// <summary>
        /// Creates the easing function.
        /// </summary>
        protected override EasingFunctionBase createEasingFunction()
        {
            return CreatePowerEase();
        }
    }

    /// <summary>
    /// Power based ease in interpolator.
    /// </summary>
    public class PowerEaseInInterpolator : PowerRuntimeInterpolatorBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PowerEaseInInterpolator"/> class.
        /// </summary>
        public PowerEaseInInterpolator() : base(EasingMode.EaseIn)
        {

        }
        /// <summary>
        /// Creates the power ease.
        /// </summary>
        protected override EasingFunctionBase CreatePowerEase()
        {
            PowerEase ease = new PowerEase();
            // The mode comes from the constructor argument, which fixes each subclass to one mode.
            ease.EasingMode = this.easingMode;
            // Power is read at creation time only; the cached ease ignores later changes to Power.
            ease.Power = Power;
            return ease;
        }

    }


    /// <summary>
    /// Power based ease in out interpolator.
    /// </summary>
    public class PowerEaseInOutInterpolator : PowerRuntimeInterpolatorBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PowerEaseInOutInterpolator"/> class.
        /// </summary>
        public PowerEaseInOutInterpolator()
            : base(EasingMode.EaseInOut)
        {

        }
        /// <summary>
        /// Creates the power ease.
        /// </summary>
        protected override EasingFunctionBase CreatePowerEase()
        {
            PowerEase ease = new PowerEase();
            ease.EasingMode = this.easingMode;
            ease.Power = Power;
            return ease;
        }

    }

    /// <summary>
    /// Power based ease out interpolator.
    /// </summary>
    public class PowerEaseOutInerpolator : PowerRuntimeInterpolatorBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PowerEaseOutInerpolator"/> class.
        /// </summary>
        public PowerEaseOutInerpolator() : base(EasingMode.EaseOut)
        {

        }
        /// <summary>
        /// Creates the power ease.
        /// </summary>
        protected override EasingFunctionBase CreatePowerEase()
        {
            PowerEase ease = new PowerEase();
            ease.EasingMode = this.easingMode;
            ease.Power = Power;
            return ease;
        }

    }
}
