using Raldavan.Animation.Interpolator;
using System.Windows.Media.Animation;
namespace Raldavan.Animation {
    /// <summary>
    /// Provides extension methods for the AnimationLibrary.
    /// </summary>
    public static class AnimationLibraryExtensions {

        #region Run/Start Methods

        /// <summary>
        /// Runs the specified animation.
        /// </summary>
        public static void Run(this AnimationDescriptor descriptor, bool dispatchedStart = true) {
            // These overloads only forward to AnimationLibrary, giving the descriptor, context and
            // shared-interpolator types one fluent call shape.
            AnimationLibrary.RunAnimation(descriptor, dispatchedStart);
        }
        /// <summary>
        /// Stops the specified animation.
        /// </summary>
        public static void Stop(this AnimationDescriptor descriptor,
            AnimationStopBehavior behavior) {
            // The behavior is a flags value, so callers may combine a value rule with
            // FireCompleted.
            AnimationLibrary.StopAnimation(descriptor, behavior);

        }
        /// <summary>
        /// Pauses the specified animation.
        /// </summary>
        public static void Pause(this AnimationDescriptor descriptor) {
            AnimationLibrary.PauseAnimation(descriptor);
        }
        /// <summary>
        /// Resumes the specified animation.
        /// </summary>
        public static void Resume(this AnimationDescriptor descriptor) {
            AnimationLibrary.ResumeAnimation(descriptor);
        }

        /// <summary>
        /// Runs the specified animation.
        /// </summary>
        public static void Run(this AnimationContext context, bool dispatchedStart = true) {
            // Same forwarding as the descriptor overloads; dispatchedStart is passed through
            // unchanged.
            AnimationLibrary.RunAnimation(context, dispatchedStart);
        }
        /// <summary>
        /// Stops the specified animation.
        /// </summary>
        public static void Stop(this AnimationContext context,
            AnimationStopBehavior behavior) {
            AnimationLibrary.StopAnimation(context, behavior);

        }
        /// <summary>
        /// Pauses the specified animation.
        /// </summary>
        public static void Pause(this AnimationContext context) {
            AnimationLibrary.PauseAnimation(context);
        }
        /// <summary>
        /// Resumes the specified animation.
        /// </summary>
        public static void Resume(this AnimationContext context) {
            AnimationLibrary.ResumeAnimation(context);
        }

        /// <summary>
        /// Runs the specified animation.
        /// </summary>
        public static void Run(this AnimationContextWithSharedInterpolator context, bool dispatchedStart = true) {
            // A shared-interpolator context gets its own overloads so extension lookup binds here
            // rather than to a base type.
            AnimationLibrary.RunAnimation(context, dispatchedStart);
        }
        /// <summary>
        /// Stops the specified animation.
        /// </summary>
        public static void Stop(this AnimationContextWithSharedInterpolator context,
            AnimationStopBehavior behavior) {
            AnimationLibrary.StopAnimation(context, behavior);

        }
        /// <summary>
        /// Pauses the specified animation.
        /// </summary>
        public static void Pause(this AnimationContextWithSharedInterpolator context) {
            AnimationLibrary.PauseAnimation(context);
        }
        /// <summary>
        /// Resumes the specified animation.
        /// </summary>
        public static void Resume(this AnimationContextWithSharedInterpolator context) {
            AnimationLibrary.ResumeAnimation(context);
        }

        #endregion Run/Start Methods

    }
}
