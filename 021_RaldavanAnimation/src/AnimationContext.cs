using System;
using System.Collections.Generic;
using Raldavan.Animation.Interpolator;
using Raldavan.Animation.Repeat;
using System.Linq;

namespace Raldavan.Animation
{
    /// <summary>
    /// Base for a group of animations that are started together. Each subclass constructor must
    /// assign Animations, because the add methods write to it directly.
    /// </summary>
    public abstract class AnimationContextBase
    {
        /// <summary>
        /// Current animations context state.
        /// </summary>
        public AnimationState State { get; internal set;}

        /// <summary>
        /// Only set by subclass constructors; until then it is null and every add method throws.
        /// </summary>
        public List<AnimationDescriptor> Animations { get; protected set; }

        /// <summary>
        /// Per-context start delay. The shared-interpolator context sets it from its constructor;
        /// the plain context leaves it at 0.
        /// </summary>
        public Double Delay { get; set; }

        internal System.Windows.Media.Animation.Storyboard Storyboard { get; set; }

        /// <summary>
        /// Adds the animations, that should be started together.
        /// </summary>
        /// <param name="animations">Animations.</param>
        public void AddAnimations(params AnimationDescriptor[] animations)
        {
            // The array is copied to a list first, so adding to Animations while iterating is
            // never an issue. Duplicates are kept, and a null params array throws.
            animations.ToList().ForEach(x => Animations.Add(x));
        }

        public void AddAnimations(IEnumerable<AnimationDescriptor> animations)
        {
            // Enumerates the source once, up front. A null sequence throws before anything is
            // added.
            animations.ToList().ForEach(x => Animations.Add(x));
        }

        public void AddAnimation(AnimationDescriptor animation)
        {
            Animations.Add(animation);
        }

        /// <summary>
        /// Occurs when animation has completed.
        /// </summary>
        public event EventHandler Completed;

        /// <summary>
        /// Fires the completed event.
        /// </summary>
        internal void FireCompleted()
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null invoke.
            var theEvent = Completed;
            if (theEvent != null)
                theEvent(this, new EventArgs());
        }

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
            // Same local copy as FireCompleted, so an unsubscribe cannot race the null check.
            var theEvent = InnerCompleted;
            if (theEvent != null)
                theEvent(this, new EventArgs());
        }
    }

    /// <summary>
    /// Context in which each descriptor supplies its own interpolator, delay and duration.
    /// </summary>
    public class AnimationContext : AnimationContextBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnimationContext"/> class.
        /// </summary>
        public AnimationContext()
        {
            Animations = new List<AnimationDescriptor>();
        }
    }

    /// <summary>
    /// Context that applies one interpolator and one duration to all of its animations.
    /// </summary>
    public class AnimationContextWithSharedInterpolator : AnimationContextBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnimationContextWithSharedInterpolator"/> class.
        /// </summary>
        /// <param name="commonInterpolator">Common interpolator.</param>
        /// <param name="delay">Delay.</param>
        /// <param name="duration">Duration.</param>
        public AnimationContextWithSharedInterpolator(InterpolatorBase commonInterpolator, double delay, double duration)
        {
            Animations = new List<AnimationDescriptor>();
            CommonInterpolator = commonInterpolator;
            Delay = delay;
            Duration = duration;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnimationContextWithSharedInterpolator"/> class.
        /// </summary>
        /// <param name="commonInterpolator">Common interpolator.</param>
        /// <param name="duration">Duration.</param>
        public AnimationContextWithSharedInterpolator(InterpolatorBase commonInterpolator, double duration)
        {
            Animations = new List<AnimationDescriptor>();
            CommonInterpolator = commonInterpolator;
            // With this overload the animations start with no delay.
            Delay = 0;
            Duration = duration;
        }

        /// <summary>
        /// Gets the common interpolator that will be used for all animations in the context.
        /// </summary>
        /// <value>The common interpolator.</value>
        public InterpolatorBase CommonInterpolator { get; internal set;}

        /// <summary>
        /// Gets the duration of the animation context.
        /// </summary>
        /// <value>The duration.</value>
        public double Duration { get; internal set; }
    }
}
