/*
 * Runs an animation descriptor, context or shared-interpolator context and returns a Task that
 * completes when that object raises InnerCompleted. Each overload creates a TaskCompletionSource,
 * subscribes a one-shot handler, starts the animation through the Run extension, and then returns
 * the task. The task has no fault or cancel path and only ever completes with true.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Media.Animation;
namespace Raldavan.Animation {
    /// <summary>
    /// Provides extension methods for the AnimationLibrary.
    /// </summary>
    public static class AnimationLibraryAsyncExtensions {
        /// <summary>
        ///  Runs the specified animation as an async task.
        /// </summary>
        public static Task RunAsync(this AnimationDescriptor animationDescriptor, bool dispatchedStart = true) {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            // The handler is declared as null first so that the lambda can refer to itself when it
            // unsubscribes.
            EventHandler innerCompletedHandler = null;
            innerCompletedHandler = (s, e) => {
                // Detaching before SetResult means a later InnerCompleted raise cannot reach
                // SetResult again, which would throw on an already completed source.
                animationDescriptor.InnerCompleted -= innerCompletedHandler;
                innerCompletedHandler = null;
                tcs.SetResult(true);
            };
            // The handler is attached before Run so that a completion raised during Run itself is
            // still caught.
            animationDescriptor.InnerCompleted += innerCompletedHandler;

            animationDescriptor.Run(dispatchedStart);
            // The task stays pending until InnerCompleted fires, and nothing here adds a timeout.
            return tcs.Task;
        }

        /// <summary>
        /// Runs the specified animation as an async task.
        /// </summary>
        public static Task RunAsync(this AnimationContext animationContext, bool dispatchedStart = true) {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            EventHandler innerCompletedHandler = null;
            // Same one-shot pattern as the descriptor overload, applied to AnimationContext.
            innerCompletedHandler = (s, e) => {
                animationContext.InnerCompleted -= innerCompletedHandler;
                innerCompletedHandler = null;
                tcs.SetResult(true);
            };
            animationContext.InnerCompleted += innerCompletedHandler;
            animationContext.Run(dispatchedStart);
            return tcs.Task;
        }

        /// <summary>
        /// Runs the specified animation as an async task.
        /// </summary>
        public static Task RunAsync(this AnimationContextWithSharedInterpolator multiPartAnimation, bool dispatchedStart = true) {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            EventHandler innerCompletedHandler = null;
            // Same one-shot pattern again, applied to AnimationContextWithSharedInterpolator.
            innerCompletedHandler = (s, e) => {
                multiPartAnimation.InnerCompleted -= innerCompletedHandler;
                innerCompletedHandler = null;
                tcs.SetResult(true);
            };
            multiPartAnimation.InnerCompleted += innerCompletedHandler;
            multiPartAnimation.Run(dispatchedStart);
            return tcs.Task;
        }
    }
}
