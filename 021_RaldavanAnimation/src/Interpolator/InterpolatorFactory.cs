/*
 * Hands out shared interpolator instances from InterpolatorPool and creates each one on its first
 * request. Every method builds a string key from the ease family, the easing mode and, for the
 * exponential and power families, the parameter's ToString(). It then looks the key up, casts the
 * result with as, and on null creates a new instance and stores it under that key. All callers
 * asking for the same key get the same object, so changing Exponent or Power on a returned
 * instance affects every other holder, while the pool key still names the old value.
 */
namespace Raldavan.Animation.Interpolator
{
    /// <summary>
    /// Factory for creating the interpolators, if not done before.
    /// </summary>
    public static class InterpolatorFactory
    {

        /// <summary>
        /// Gets the exp ease out interpolator.
        /// </summary>
        /// <param name="exponent">The exponent.</param>
        public static ExponentialEaseOutInterpolator GetExpEaseOutInterpolator(double exponent) {
            // Exponent 5 gives "exp_easeout_5". ToString uses the current culture, so 2.5 gives
            // "exp_easeout_2.5" or "exp_easeout_2,5" depending on the culture.
            string key = string.Format("exp_{0}_{1}", "easeout", exponent.ToString());
            // The as cast yields null both when the key is absent and when it holds another
            // interpolator type. In both cases a new instance is built below.
            ExponentialEaseOutInterpolator interpolator = InterpolatorPool.GetInterpolator(key) as ExponentialEaseOutInterpolator;
            if (interpolator == null) {
                interpolator = new ExponentialEaseOutInterpolator { Exponent = exponent };
                // AddInterpolator overwrites an existing entry, so a key holding the wrong type
                // ends up replaced by this instance.
                InterpolatorPool.AddInterpolator(key, interpolator);
            }
            return interpolator;
        }


        /// <summary>
        /// Gets the exp ease in interpolator.
        /// </summary>
        /// <param name="exponent">The exponent.</param>
        public static ExponentialEaseInInterpolator GetExpEaseInInterpolator(double exponent) {
            // The "easein" and "easeout" segments keep the two modes apart for the same exponent,
            // for example "exp_easein_5" and "exp_easeout_5".
            string key = string.Format("exp_{0}_{1}", "easein", exponent.ToString());
            ExponentialEaseInInterpolator interpolator = InterpolatorPool.GetInterpolator(key) as ExponentialEaseInInterpolator;
            if (interpolator == null) {
                interpolator = new ExponentialEaseInInterpolator { Exponent = exponent };
                InterpolatorPool.AddInterpolator(key, interpolator);
            }
            return interpolator;
        }

        /// <summary>
        /// Gets the exp ease in out interpolator.
        /// </summary>
        /// <param name="exponent">The exponent.</param>
        public static ExponentialEaseInOutInterpolator GetExpEaseInOutInterpolator(double exponent) {
            // "easeinout" is its own segment, so it cannot collide with "easein" or "easeout"
            // keys.
            string key = string.Format("exp_{0}_{1}", "easeinout", exponent.ToString());
            ExponentialEaseInOutInterpolator interpolator = InterpolatorPool.GetInterpolator(key) as ExponentialEaseInOutInterpolator;
            if (interpolator == null) {
                interpolator = new ExponentialEaseInOutInterpolator { Exponent = exponent };
                InterpolatorPool.AddInterpolator(key, interpolator);
            }
            return interpolator;
        }

        /// <summary>
        /// Gets the power ease out interpolator.
        /// </summary>
        /// <param name="power">The power.</param>
        public static PowerEaseOutInerpolator GetPowerEaseOutInterpolator(double power) {
            // The "pow_" prefix separates power keys from exponential keys with the same number:
            // power 2 gives "pow_easeout_2", not "exp_easeout_2".
            string key = string.Format("pow_{0}_{1}", "easeout", power.ToString());
            PowerEaseOutInerpolator interpolator = InterpolatorPool.GetInterpolator(key) as PowerEaseOutInerpolator;
            if (interpolator == null) {
                // Power is set through the initializer. Without it, the base class default of 1
                // would apply.
                interpolator = new PowerEaseOutInerpolator { Power = power };
                InterpolatorPool.AddInterpolator(key, interpolator);
            }

            return interpolator;
        }

        /// <summary>
        /// Gets the power ease in interpolator.
        /// </summary>
        /// <param name="power">The power.</param>
        public static PowerEaseInInterpolator GetPowerEaseInInterpolator(double power) {
            string key = string.Format("pow_{0}_{1}", "easein", power.ToString());
            PowerEaseInInterpolator interpolator = InterpolatorPool.GetInterpolator(key) as PowerEaseInInterpolator;
            if (interpolator == null) {
                interpolator = new PowerEaseInInterpolator { Power = power };
                InterpolatorPool.AddInterpolator(key, interpolator);
            }

            return interpolator;
        }

        /// <summary>
        /// Gets the power ease in out interpolator.
        /// </summary>
        /// <param name="power">The power.</param>
        public static PowerEaseInOutInterpolator GetPowerEaseInOutInterpolator(double power) {
            string key = string.Format("pow_{0}_{1}", "easeinout", power.ToString());
            PowerEaseInOutInterpolator interpolator = InterpolatorPool.GetInterpolator(key) as PowerEaseInOutInterpolator;
            if (interpolator == null) {
                interpolator = new PowerEaseInOutInterpolator { Power = power };
                InterpolatorPool.AddInterpolator(key, interpolator);
            }
            return interpolator;
        }

        /// <summary>
        /// Gets the circle ease out interpolator.
        /// </summary>
        public static CircleEaseOutInterpolator GetCircleEaseOutInterpolator() {
            // Circle keys carry no parameter, so the pool holds exactly one instance per circle
            // mode, here under "circle_easeout".
            string key = string.Format("circle_{0}", "easeout");
            CircleEaseOutInterpolator interpolator = InterpolatorPool.GetInterpolator(key) as CircleEaseOutInterpolator;
            if (interpolator == null) {
                // No easing function is created here. RuntimeInterpolator builds and caches it on
                // the first GetInterpolatedValue or GetEasingFunction call.
                interpolator = new CircleEaseOutInterpolator();
                InterpolatorPool.AddInterpolator(key, interpolator);
            }
            return interpolator;
        }

        /// <summary>
        /// Gets the circle ease in interpolator.
        /// </summary>
        public static CircleEaseInInterpolator GetCircleEaseInInterpolator() {
            string key = string.Format("circle_{0}", "easein");
            CircleEaseInInterpolator interpolator = InterpolatorPool.GetInterpolator(key) as CircleEaseInInterpolator;
            if (interpolator == null) {
                interpolator = new CircleEaseInInterpolator();
                InterpolatorPool.AddInterpolator(key, interpolator);
            }
            return interpolator;
        }

        /// <summary>
        /// Gets the circle ease in out interpolator.
        /// </summary>
        public static CircleEaseInOutInterpolator GetCircleEaseInOutInterpolator() {
            // The key is "circle_easeinout", which is distinct from the "circle_easein" and
            // "circle_easeout" entries.
            string key = string.Format("circle_{0}", "easeinout");
            CircleEaseInOutInterpolator interpolator = InterpolatorPool.GetInterpolator(key) as CircleEaseInOutInterpolator;
            if (interpolator == null) {
                interpolator = new CircleEaseInOutInterpolator();
                InterpolatorPool.AddInterpolator(key, interpolator);
            }
            return interpolator;
        }
    }
}
