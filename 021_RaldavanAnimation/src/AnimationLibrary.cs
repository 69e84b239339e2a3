/*
 * Wraps one shared AnimationEngine in static calls for starting, stopping, pausing and resuming
 * animations on WPF dependency objects. The CreateAnimation overloads build an AnimationDescriptor
 * from a target, a property (an enum value, or a custom path with getter and setter delegates), an
 * optional start value, an end value, an interpolator, delay, duration, callbacks and a repeat
 * behavior. Every overload fills in defaults and funnels into the full enum-based builder. The
 * RunAnimation overloads pass the result straight to the engine, while the RunAnimationAsync
 * overloads await the descriptor's own RunAsync. Stop, pause and resume come in versions for
 * AnimationContext, AnimationDescriptor and AnimationContextWithSharedInterpolator.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using Raldavan.Animation.Interpolator;
using System.Threading.Tasks;
using Raldavan.Animation.Repeat;

namespace Raldavan.Animation
{
	public static class AnimationLibrary
	{
		/// <summary>
		/// The single engine instance behind every run and stop call in this class, created when
		/// the class is first used and shared by all callers.
		/// </summary>
		static AnimationEngine animationEngine = new AnimationEngine();

		/// <summary>
		/// dispatchedStart defaults to true and is passed to the engine unchanged; what it controls
		/// is decided inside the engine.
		/// </summary>
		public static void RunAnimation(AnimationContext context, bool dispatchedStart=true)
		{
			animationEngine.RunAnimation(context, dispatchedStart);
		}

		public static void StopAnimation(AnimationContext context, AnimationStopBehavior behavior)
		{
			StopAnimationContextBase(context, behavior);
		}

		public static void PauseAnimation(AnimationContext context)
		{
			// The guard covers only the Storyboard: without one, the method returns and State
			// keeps its current value.
			if (context.Storyboard == null)
				return;

			context.Storyboard.Pause();
			// Setting State to Paused is what later lets ResumeAnimation act on this context.
			context.State = AnimationState.Paused;
		}

		public static void ResumeAnimation(AnimationContext context)
		{
			// Resume is a no-op for a null context and for any State other than Paused, so calling
			// it on a running or stopped animation changes nothing.
			if (context == null || context.State != AnimationState.Paused)
				return;

			context.Storyboard.Resume();
			context.State = AnimationState.Running;
		}

		/// <summary>
		/// Shared stop logic for AnimationContext and AnimationContextWithSharedInterpolator; the
		/// AnimationDescriptor overload repeats the same steps against the engine's descriptor
		/// methods.
		/// </summary>
		private static void StopAnimationContextBase(AnimationContextBase context, AnimationStopBehavior behavior)
		{
			// behavior is read as a set of flags, so one value can carry several; for example
			// ReachEndValue | FireCompleted gives reachEnd = true and fireCompleted = true, with
			// the other two false.
			bool reachEnd = behavior.HasFlag(AnimationStopBehavior.ReachEndValue);
			bool resetStart = behavior.HasFlag(AnimationStopBehavior.ResetStartValue);
			bool stopAndKeepValue = behavior.HasFlag(AnimationStopBehavior.StopAndKeepValue);
			bool fireCompleted = behavior.HasFlag(AnimationStopBehavior.FireCompleted);

			// The check runs before any engine call, so a conflicting combination throws without
			// stopping anything.
			if (reachEnd && resetStart)
				throw new Exception("ReachEndValue and ResetStartValue cannot be used together");


			// The three checks are separate ifs, not else-if branches. StopAndKeepValue combined
			// with ResetStartValue or ReachEndValue makes two engine calls, the reset or reach
			// call first and the keep call second. A behavior holding only FireCompleted matches
			// no branch, so the engine is never called.
			if (resetStart)
				animationEngine.StopAnimationAndResetStartValue(context, fireCompleted);
			if (reachEnd)
				animationEngine.StopAnimationAndReachEndValue(context, fireCompleted);
			if (stopAndKeepValue)
				animationEngine.StopAnimationAndKeepValue(context, fireCompleted);
		}

		// #2 - SYNC normal - from to
		public static void RunAnimation(DependencyObject obj, EnumAnimationProperties enumProperty, double? from, double to,
										InterpolatorBase interpolator, double delay, double duration, bool dispatchedStart=true)
		{			
			// The descriptor is built and handed to the engine in one step; the caller gets no
			// reference to it and so cannot pass it to StopAnimation or PauseAnimation later.
			var context = CreateAnimation(obj, enumProperty, from, to, interpolator, delay, duration);
			animationEngine.RunAnimation(context, dispatchedStart);
		}

		public static async Task RunAnimationAsync(DependencyObject obj, EnumAnimationProperties enumProperty, double? from, double to,
										InterpolatorBase interpolator, double delay, double duration, bool dispatchedStart = true)
		{
			// The async form builds the same descriptor as the synchronous overload but completes
			// through the descriptor's RunAsync rather than a direct engine call here.
			var anim = CreateAnimation(obj, enumProperty, from, to, interpolator, delay, duration);

			await anim.RunAsync(dispatchedStart);
		}

		// #3 - SYNC actions- from to
		public static void RunAnimation(DependencyObject obj, EnumAnimationProperties enumProperty, double? from, double to,
										InterpolatorBase interpolator, double delay, double duration,
										Action started, Action completed, bool dispatchedStart = true)
		{			
			// Both callbacks are stored on the descriptor as given; either may be null.
			var context = CreateAnimation(obj, enumProperty, from, to, interpolator, delay, duration, started, completed);
			animationEngine.RunAnimation(context, dispatchedStart);
		}

		public static async Task RunAnimationAsync(DependencyObject obj, EnumAnimationProperties enumProperty, double? from, double to,
										InterpolatorBase interpolator, double delay, double duration, 
										Action started, Action completed, bool dispatchedStart = true)
		{
			var anim = CreateAnimation(obj, enumProperty, from, to, interpolator, delay, duration, started, completed);

			await anim.RunAsync(dispatchedStart);
		}

		// #4 - SYNC actions- to
		public static void RunAnimation(DependencyObject obj, EnumAnimationProperties enumProperty, double to,
										InterpolatorBase interpolator, double delay, double duration, Action started, Action completed, 
										bool dispatchedStart = true)
		{
			// Overloads without a from argument pass null, leaving the descriptor's start value
			// unset.
			var context = CreateAnimation(obj, enumProperty, null, to, interpolator, delay, duration, started, completed);
			animationEngine.RunAnimation(context, dispatchedStart);
		}

		public static async Task RunAnimationAsync(DependencyObject obj, EnumAnimationProperties enumProperty, double to,
										InterpolatorBase interpolator, double delay, double duration, Action started, Action completed, 
										bool dispatchedStart = true)
		{
			var anim = CreateAnimation(obj, enumProperty, null, to, interpolator, delay, duration, started, completed);

			await anim.RunAsync(dispatchedStart);
		}

		// #5 - SYNC normal - to
		public static void RunAnimation(DependencyObject obj, EnumAnimationProperties enumProperty, double to,
										InterpolatorBase interpolator, double delay, double duration, bool dispatchedStart=true)
		{
			// The same as the overload above, but with from left null and no callbacks.
			var context = CreateAnimation(obj, enumProperty, null, to, interpolator, delay, duration);
			animationEngine.RunAnimation(context, dispatchedStart);
		}

		public static async Task RunAnimationAsync(DependencyObject obj, EnumAnimationProperties enumProperty, double to,
										InterpolatorBase interpolator, double delay, double duration, bool dispatchedStart = true)
		{
			var anim = CreateAnimation(obj, enumProperty, null, to, interpolator, delay, duration);

			await anim.RunAsync(dispatchedStart);
		}

		// #6 - SYNC actions- to
		public static void RunAnimation(DependencyObject obj, EnumAnimationProperties enumProperty, double to,
										InterpolatorBase interpolator, double delay, double duration, Action completed, 
										bool dispatchedStart = true)
		{
			// started is fixed to null, so only the completion callback is attached.
			var context = CreateAnimation(obj, enumProperty, null, to, interpolator, delay, duration, null, completed);
			animationEngine.RunAnimation(context, dispatchedStart);
		}

		public static async Task RunAnimationAsync(DependencyObject obj, EnumAnimationProperties enumProperty, double to,
										InterpolatorBase interpolator, double delay, double duration, Action completed, 
										bool dispatchedStart = true)
		{
			var anim = CreateAnimation(obj, enumProperty, null, to, interpolator, delay, duration, null, completed);

			await anim.RunAsync(dispatchedStart);
		}

		public static void RunAnimation(AnimationDescriptor descriptor, bool dispatchedStart=true)
		{
			animationEngine.RunAnimation(descriptor, dispatchedStart);
		}

		/// <summary>
		/// Follows the same flag rules as StopAnimationContextBase: the conflicting pair throws
		/// first, and the three stop actions are checked independently in the same order.
		/// </summary>
		public static void StopAnimation(AnimationDescriptor descriptor, AnimationStopBehavior behavior)
		{
			bool reachEnd = behavior.HasFlag(AnimationStopBehavior.ReachEndValue);
			bool resetStart = behavior.HasFlag(AnimationStopBehavior.ResetStartValue);
			bool stopAndKeepValue = behavior.HasFlag(AnimationStopBehavior.StopAndKeepValue);
			bool fireCompleted = behavior.HasFlag(AnimationStopBehavior.FireCompleted);

			if (reachEnd && resetStart)
				throw new Exception("ReachEndValue and ResetStartValue cannot be used together");


			if (resetStart)
				animationEngine.StopAnimationAndResetStartValue(descriptor, fireCompleted);
			if (reachEnd)
				animationEngine.StopAnimationAndReachEndValue(descriptor, fireCompleted);
			if (stopAndKeepValue)
				animationEngine.StopAnimationAndKeepValue(descriptor, fireCompleted);
		}

		public static void PauseAnimation(AnimationDescriptor descriptor)
		{
			// As with the context overload, only a missing Storyboard stops the pause; State is
			// left as it was in that case.
			if (descriptor.Storyboard == null)
				return;

			descriptor.Storyboard.Pause();
			descriptor.State = AnimationState.Paused;
		}

		public static void ResumeAnimation(AnimationDescriptor descriptor)
		{
			// The descriptor is resumed only when its State is Paused, which PauseAnimation sets.
			if (descriptor == null || descriptor.State != AnimationState.Paused)
				return;

			descriptor.Storyboard.Resume();
			descriptor.State = AnimationState.Running;
		}

		/// <summary>
		/// Convenience builder: no callbacks and no repeat, forwarded to the full enum overload.
		/// </summary>
		public static AnimationDescriptor CreateAnimation(DependencyObject obj, EnumAnimationProperties enumProperty, double? from, double to,
										InterpolatorBase interpolator, double delay, double duration)
		{
			var result = CreateAnimation(obj, enumProperty, from, to, interpolator, delay, duration, null, null, null);
			return result;
		}

		/// <summary>
		/// Of the shorthand builders, only this one passes a repeat value through; the others pass
		/// null for RepeatBehavior.
		/// </summary>
		public static AnimationDescriptor CreateAnimation(DependencyObject obj, EnumAnimationProperties enumProperty, double? from, double to,
								InterpolatorBase interpolator, double delay, double duration, RepeatBase repeat)
		{
			var result = CreateAnimation(obj, enumProperty, from, to, interpolator, delay, duration, null, null, repeat);
			return result;
		}

		public static AnimationDescriptor CreateAnimation(DependencyObject obj, string customPropertyPath, Func<double> getValueAction, Action<double> setValueAction,
						double? from, double to, InterpolatorBase interpolator, double delay, double duration)
		{
			var result = CreateAnimation(obj, customPropertyPath, getValueAction, setValueAction,
										 from, to, interpolator, delay, duration, null, null, null);
			return result;
		}

		/// <summary>
		/// The short overloads pass a null interpolator, a delay of 0 and a duration of 0. For
		/// example, CreateAnimation(obj, prop, 0, 1) yields From 0, To 1, Duration 0 and
		/// Interpolator null.
		/// </summary>
		public static AnimationDescriptor CreateAnimation(DependencyObject obj, EnumAnimationProperties enumProperty, double? from, double to)
		{
			var result = CreateAnimation(obj, enumProperty, from, to, null, 0, 0, null, null, null);
			return result;
		}

		/// <summary>
		/// Custom-property shorthand with no interpolator, zero timing and no callbacks, forwarded
		/// to the full custom builder.
		/// </summary>
		public static AnimationDescriptor CreateAnimation(DependencyObject obj, string customPropertyPath, Func<double> getValueAction, Action<double> setValueAction,
						double? from, double to)
		{
			var result = CreateAnimation(obj, customPropertyPath, getValueAction, setValueAction,
										 from, to, null, 0, 0, null, null, null);
			return result;
		}

		public static AnimationDescriptor CreateAnimation(DependencyObject obj, EnumAnimationProperties enumProperty, double? from, double to,
										InterpolatorBase interpolator, double delay, double duration, Action started, Action completed)
		{
			var result = CreateAnimation(obj, enumProperty, from, to, interpolator, delay, duration, started, completed, null);
			return result;
		}

		public static AnimationDescriptor CreateAnimation(DependencyObject obj, string customPropertyPath, Func<double> getValueAction, Action<double> setValueAction,
						double? from, double to, InterpolatorBase interpolator, double delay, double duration, Action started, Action completed)
		{
			var result = CreateAnimation(obj, customPropertyPath, getValueAction, setValueAction,
										 from, to, interpolator, delay, duration, started, completed, null);
			return result;
		}

		/// <summary>
		/// The end-value-only enum builder: from is null, and interpolator and timing come from the
		/// caller.
		/// </summary>
		public static AnimationDescriptor CreateAnimation(DependencyObject obj, EnumAnimationProperties enumProperty, double to,
										InterpolatorBase interpolator, double delay, double duration)
		{
			var result = CreateAnimation(obj, enumProperty, null, to, interpolator, delay, duration, null, null, null);
			return result;
		}

		public static AnimationDescriptor CreateAnimation(DependencyObject obj, string customPropertyPath, Func<double> getValueAction, Action<double> setValueAction,
										double to, InterpolatorBase interpolator, double delay, double duration)
		{
			var result = CreateAnimation(obj, customPropertyPath, getValueAction, setValueAction,
										 null, to, interpolator, delay, duration, null, null, null);
			return result;
		}

		/// <summary>
		/// The most minimal enum builder: only the end value is supplied, with null from, null
		/// interpolator, and zero delay and duration.
		/// </summary>
		public static AnimationDescriptor CreateAnimation(DependencyObject obj, EnumAnimationProperties enumProperty, double to)
		{
			var result = CreateAnimation(obj, enumProperty, null, to, null, 0, 0, null, null, null);
			return result;
		}

		public static AnimationDescriptor CreateAnimation(DependencyObject obj, string customPropertyPath, Func<double> getValueAction, Action<double> setValueAction,
								double to)
		{
			var result = CreateAnimation(obj, customPropertyPath, getValueAction, setValueAction, null, to, null, 0, 0, null, null, null);
			return result;
		}

		/// <summary>
		/// Attaches only a completion callback; started stays null.
		/// </summary>
		public static AnimationDescriptor CreateAnimation(DependencyObject obj, EnumAnimationProperties enumProperty, double to,
										InterpolatorBase interpolator, double delay, double duration, Action completed)
		{
			var result = CreateAnimation(obj, enumProperty, null, to, interpolator, delay, duration, null, completed, null);
			return result;
		}

		public static AnimationDescriptor CreateAnimation(DependencyObject obj, string customPropertyPath, Func<double> getValueAction, Action<double> setValueAction,
								double to, InterpolatorBase interpolator, double delay, double duration, Action completed)
		{
			var result = CreateAnimation(obj, customPropertyPath, getValueAction, setValueAction,
										 null, to, interpolator, delay, duration, null, completed, null);
			return result;
		}

		/// <summary>
		/// The core builder copies each argument into a new descriptor without checking any of
		/// them, so null objects, null interpolators, negative delays and zero durations are stored
		/// exactly as given. Nothing runs until the descriptor reaches the engine or its RunAsync.
		/// </summary>
		public static AnimationDescriptor CreateAnimation(DependencyObject obj, EnumAnimationProperties enumProperty, double? from, double to,
								InterpolatorBase interpolator, double delay, double duration, Action started, Action completed,
								RepeatBase repeat)
		{
			var result = new AnimationDescriptor();

			result.AnimationObject = obj;
			result.AnimationProperty = enumProperty;

			result.From = from;
			result.To = to;

			result.Interpolator = interpolator;

			result.Delay = delay;
			result.Duration = duration;

			result.Started = started;
			result.Completed = completed;

			// Only this builder and the overload at 198 can pass a non-null repeat; every other
			// path stores null here.
			result.RepeatBehavior = repeat;

			return result;
		}

		public static AnimationDescriptor CreateAnimation(DependencyObject obj, string customPropertyPath, Func<double> getValueAction, Action<double> setValueAction,
						double? from, double to, InterpolatorBase interpolator, double delay, double duration, Action started, Action completed,
						RepeatBase repeat)
		{
			// The enum builder runs first with AnimationProperty set to Custom, and the custom
			// path and delegates are added afterwards. The getter and setter are only stored here,
			// never invoked.
			var result = CreateAnimation(obj, EnumAnimationProperties.Custom, from, to, interpolator, delay, duration, started, completed, repeat);
			result.PropertyPath = customPropertyPath;
			result.GetValueAction = getValueAction;
			result.SetValueAction = setValueAction;

			return result;
		}

		/// <summary>
		/// Runs a multi-part animation through the engine's overload for contexts with a shared
		/// interpolator.
		/// </summary>
		public static void RunAnimation(AnimationContextWithSharedInterpolator multiPartAnimation, bool dispatchedStart=true)
		{
			animationEngine.RunAnimation(multiPartAnimation, dispatchedStart);
		}

		public static void StopAnimation(AnimationContextWithSharedInterpolator context, AnimationStopBehavior behavior)
		{
			// Uses the same flag handling as the AnimationContext overload, including the
			// exception for ReachEndValue combined with ResetStartValue.
			StopAnimationContextBase(context, behavior);
		}

		public static void PauseAnimation(AnimationContextWithSharedInterpolator context)
		{
			// As with the other pause overloads, only a missing Storyboard stops the pause.
			if (context.Storyboard == null)
				return;

			context.Storyboard.Pause();
			context.State = AnimationState.Paused;
		}

		public static void ResumeAnimation(AnimationContextWithSharedInterpolator context)
		{
			// This resume follows the same rule: it acts only on a non-null context whose State is
			// Paused, then marks it Running.
			if (context == null || context.State != AnimationState.Paused)
				return;

			context.Storyboard.Resume();
			context.State = AnimationState.Running;
		}
	}
}
