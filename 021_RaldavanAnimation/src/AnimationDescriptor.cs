using System;
using System.Windows;
using System.Windows.Media.Animation;
using Raldavan.Animation.Interpolator;
using Raldavan.Animation.Repeat;

namespace Raldavan.Animation
{
    /// <summary>
    /// Describes one property animation on a single dependency object, from From (or the current
    /// value) to To.
    /// </summary>
    public class AnimationDescriptor
    {
        /// <summary>
        /// Gets or sets the animation object. This can be a UI element
        /// or a plain class
        /// </summary>
        /// <value>The object.</value>
        public DependencyObject AnimationObject { get; set; }

        /// <summary>
        /// Gets or sets the animation property.
        /// </summary>
        /// <value>The animation property.</value>
        public EnumAnimationProperties AnimationProperty { get; set; }

        /// <summary>
        /// Gets or sets from.
        /// </summary>
        /// <returns>From</returns>
        public double? From { get; set; }

        /// <summary>
        /// Gets or sets to.
        /// </summary>
        /// <returns>To</returns>
        public double To { get; set; }

        /// <summary>
        /// Gets or sets the interpolator.
        /// </summary>
        /// <value>The interpolator.</value>
        public InterpolatorBase Interpolator { get; set; }

        /// <summary>
        /// Gets or sets the delay.
        /// </summary>
        /// <value>The delay.</value>
        public double Delay { get; set; }

        /// <summary>
        /// Gets or sets the duration.
        /// </summary>
        /// <value>The duration.</value>
        public double Duration { get; set; }
        
        /// <summary>
        /// Gets or sets the action that will be called after animation complete
        /// </summary>
        /// <value>The completed.</value>
        public Action Completed { get; set; }

        /// <summary>
        /// Gets or sets the action that will be called after animation begin
        /// </summary>
        /// <value>The started.</value>
        public Action Started { get; set; }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>The state.</value>
        public AnimationState State { get; internal set; }

        #region helper methods
        /// <summary>
        /// Per-descriptor runtime state filled in while the animation runs, not by callers.
        /// </summary>
        internal Storyboard Storyboard { get; set; }
        /// <summary>
        /// Reads the current property value, used when From is null and the start value must be
        /// taken from the object.
        /// </summary>
        internal Func<double> GetValueAction { get; set; }
        /// <summary>
        /// Writes a value back to the animated object.
        /// </summary>
        internal Action<double> SetValueAction { get; set; }
        /// <summary>
        /// The context that owns this descriptor, so its completion can be reported back to the
        /// group.
        /// </summary>
        internal AnimationContext Context { get; set; }
        /// <summary>
        /// Property path string used to target the property in the storyboard.
        /// </summary>
        internal string PropertyPath { get; set; }
        #endregion

        /// <summary>
        /// Occurs when inner animation chain is completed. Needed
        /// for an animation contexts chain
        /// </summary>
        internal event EventHandler InnerCompleted;

        /// <summary>
        /// Fires the inner completed event.
        /// </summary>
        internal void FireInnerCompleted()
        {
            // Local copy avoids a null invoke if the last handler unsubscribes after the check.
            var theEvent = InnerCompleted;
            if (theEvent != null)
                theEvent(this, new EventArgs());
        }

        /// <summary>
        /// Repeat policy for this animation. It has no public setter, so it is assigned only from
        /// inside the library.
        /// </summary>
        internal RepeatBase RepeatBehavior{ get; set; }
    }
}
