using System;
using System.Collections.Generic;

namespace Raldavan.Animation.Interpolator
{
    /// <summary>
    /// Pool object for cacheing interpolator instances.
    /// </summary>
    /// <remarks>
    /// This prevents creating new instances each time.
    /// </remarks>
    internal static class InterpolatorPool
    {
        /// <summary>
        /// the storage of the interpolator instances.
        /// </summary>
        private static Dictionary<String, InterpolatorBase> interpolators =
            new Dictionary<string, InterpolatorBase>();
        /// <summary>
        /// Gets the interpolator.
        /// </summary>
        /// <param name="key">The key.</param>
        internal static InterpolatorBase GetInterpolator(string key)
        {
            // The dictionary is static and unsynchronized, so the pool assumes access from one
            // thread, typically the UI thread.
            if(interpolators.ContainsKey(key))
            {
                return interpolators[key];
            }
            return null;
        }
        /// <summary>
        /// Adds an interpolator.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="interpolator">The interpolator.</param>
        internal static void AddInterpolator(string key, InterpolatorBase interpolator)
        {
            // A duplicate key replaces the old instance rather than throwing, so a racing second
            // creation simply wins.
            if(interpolators.ContainsKey(key))
            {
                interpolators[key] = interpolator;
                return;
            }
            interpolators.Add(key, interpolator);
        }
    }
}
