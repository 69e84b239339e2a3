/*
 * Turns animation descriptors into storyboards, starts them, and stops them under one of three
 * value policies. Each RunAnimation overload builds its storyboard once and caches it on the
 * descriptor or context. Descriptors on the same target property are merged into one key-frame
 * timeline, and a shared-interpolator context spreads one eased progress over its descriptors in
 * list order. GetPath must run before a timeline is built, because it supplies the property path
 * plus the getter and setter used to read start values and write values back. StartAnimation
 * begins the storyboard either at once or through a DispatcherTimer. Natural completion runs
 * StopAnimationAndKeepValue, which copies the animated value into the property before stopping.
 */
using Raldavan.Animation.Interpolator;
using Raldavan.Animation.Repeat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Raldavan.Animation
{
    /// <summary>
    /// Start and stop calls for one storyboard need to go through the same instance, because
    /// pending start timers and completion handlers are tracked in this instance's dictionaries.
    /// </summary>
    public class AnimationEngine
    {
        /// <summary>
        /// Holds the completion handler that StartAnimation last attached to each storyboard. A
        /// rerun detaches the old one first, so finishing runs the stop action once rather than
        /// once per start. The handler removes its own entry when it runs.
        /// </summary>
        private readonly Dictionary<Storyboard, EventHandler> completedHandlers = new Dictionary<Storyboard, EventHandler>();
        /// <summary>
        /// Holds the dispatcher timers for dispatched starts that have not yet called Begin.
        /// CancelPendingStart looks here, so a stop during the delay keeps the storyboard from
        /// starting later.
        /// </summary>
        private readonly Dictionary<Storyboard, DispatcherTimer> pendingStarts = new Dictionary<Storyboard, DispatcherTimer>();

        /// <summary>
        /// Builds the context's storyboard on the first call, one child timeline per target
        /// property, then starts it. A later call reuses the cached storyboard as it is, so
        /// descriptor changes made after the first run are not picked up.
        /// </summary>
        internal void RunAnimation(AnimationContext context, bool dispatchedStart)
        {
            if (context.Storyboard == null)
            {
                context.Storyboard = new Storyboard();

                // Non-custom descriptors are grouped by object and enum property, because GetPath
                // has not yet set their PropertyPath. Each group becomes exactly one child
                // timeline.
                foreach(var target in context.Animations.Where(b=>b.AnimationProperty!= EnumAnimationProperties.Custom).GroupBy(a=> new { a.AnimationObject, a.AnimationProperty}))
                {
                    foreach(var animation in target)
                    {
                        if(animation.AnimationObject==null)
                        {
                            throw new Exception("Animation target is not specified.");
                        }
                        // Links each descriptor back to the shared storyboard and context, and
                        // gives it a linear interpolator when none is set, before any key frames
                        // are generated.
                        animation.Storyboard = context.Storyboard;
                        animation.Context = context;
                        if(animation.Interpolator==null)
                        {
                            animation.Interpolator = new LinearInterpolator();
                        }
                    }

                    Timeline animationTimeline = null;
                    // A group of one goes to the single-descriptor builder, where the interpolator
                    // type decides between an eased DoubleAnimation and sampled key frames. Larger
                    // groups are merged into one key-frame timeline.
                    if (target.Count() == 1)
                    {
                        animationTimeline = CreateAnimation(target.FirstOrDefault());
                    }
                    else
                    {
                        animationTimeline = CreateAnimation(target.ToList());
                    }

                    // A single descriptor begins after its own delay. A merged group begins at
                    // once, because its key frames already include each delay.
                    animationTimeline.BeginTime = TimeSpan.FromSeconds(target.Count() == 1 ? (target.FirstOrDefault()).Delay : 0);
                    context.Storyboard.Children.Add(animationTimeline);
                }

                // Custom descriptors are grouped by PropertyPath instead, since GetPath leaves
                // them untouched and the caller must already have set their path. Otherwise the
                // steps match the loop above.
                foreach (var target in context.Animations.Where(b => b.AnimationProperty == EnumAnimationProperties.Custom).GroupBy(a => new {a.AnimationObject, a.PropertyPath}))
                {
                    foreach (var animation in target)
                    {
                        if (animation.AnimationObject == null)
                        {
                            throw new Exception("Animation target is not specified.");
                        }
                        animation.Storyboard = context.Storyboard;
                        animation.Context = context;
                        if (animation.Interpolator == null)
                        {
                            animation.Interpolator = new LinearInterpolator();
                        }
                    }

                    Timeline animationTimeline = null;
                    if (target.Count() == 1)
                    {
                        animationTimeline = CreateAnimation(target.FirstOrDefault());
                    }
                    else
                    {
                        animationTimeline = CreateAnimation(target.ToList());
                    }

                    animationTimeline.BeginTime = TimeSpan.FromSeconds(target.Count() == 1 ? (target.FirstOrDefault()).Delay : 0);
                    context.Storyboard.Children.Add(animationTimeline);
                }
            }

            // State is set before starting. When the storyboard finishes, the completion action
            // copies the final animated values into the properties, stops the storyboard and
            // raises Completed.
            context.State = AnimationState.Running;
            StartAnimation(context.Storyboard, () => StopAnimationAndKeepValue(context, true), context.Delay, dispatchedStart);
        }

        /// <summary>
        /// Single-descriptor run: validates the target and defaults the interpolator. On the first
        /// call it builds a one-child storyboard and stores it on the descriptor for reuse. It then
        /// starts the storyboard after the descriptor's own delay.
        /// </summary>
        internal void RunAnimation(AnimationDescriptor descriptor, bool dispatchedStart)
        {
            if (descriptor.AnimationObject == null)
            {
                throw new Exception("Animation target is not specified.");
            }

            if (descriptor.Interpolator == null)
            {
                descriptor.Interpolator = new LinearInterpolator();
            }
            Storyboard sb = descriptor.Storyboard;
            if (sb == null)
            {
                sb = new Storyboard();
                var animation = CreateAnimation(descriptor);
                sb.Children.Add(animation);
                descriptor.Storyboard = sb;
            }

            descriptor.State = AnimationState.Running;
            StartAnimation(sb, () => StopAnimationAndKeepValue(descriptor, true), descriptor.Delay, dispatchedStart);
        }

        /// <summary>
        /// Runs a context whose descriptors play one after another under a single interpolator and
        /// a single overall duration. At least two descriptors are required, and as with the other
        /// overloads the storyboard is built once and cached.
        /// </summary>
        public void RunAnimation(AnimationContextWithSharedInterpolator sharedContext, bool dispatchedStart)
        {
            if(sharedContext.Animations.Count < 2)
            {
                throw new ArgumentException("The MultiPartAnimation needs at least two AnimationDescriptors.");
            }

            if (sharedContext.Storyboard == null)
            {
                // The shared interpolator is defaulted only while building, so a storyboard that
                // already exists keeps the frames it was built with.
                if (sharedContext.CommonInterpolator == null)
                {
                    sharedContext.CommonInterpolator = new LinearInterpolator();
                }

                Storyboard sb = new Storyboard();

                // The storyboard lasts exactly the shared duration, which is also the span from 0
                // to Duration covered by the generated key frames.
                sb.Duration = TimeSpan.FromSeconds(sharedContext.Duration);

                foreach(var animation in CreateMultiPartAnimation(sharedContext))
                {
                    sb.Children.Add(animation);
                }

                sharedContext.Storyboard = sb;
            }

            sharedContext.State = AnimationState.Running;
            StartAnimation(sharedContext.Storyboard, () => StopAnimationAndKeepValue(sharedContext, true), sharedContext.Delay, dispatchedStart);
        }

        /// <summary>
        /// Attaches a one-shot completion handler and begins the storyboard. The start happens
        /// either now, with the delay as BeginTime, or later from a dispatcher timer.
        /// </summary>
        private void StartAnimation(Storyboard sb, Action completedAction, double delay, bool dispatchedStart)
        {
            EventHandler completed = null;

            EventHandler previousCompleted;
            // Removes the handler left by an earlier start of the same storyboard. Without this
            // step, a rerun would run the stop action twice.
            if (completedHandlers.TryGetValue(sb, out previousCompleted))
            {
                sb.Completed -= previousCompleted;
            }

            // The handler unhooks itself and drops its dictionary entry before running the action,
            // so a later start attaches a fresh handler.
            completed = (o, e) =>
            {
                sb.Completed -= completed;
                completed = null;
                completedHandlers.Remove(sb);
                completedAction();
            };

            sb.Completed += completed;
            completedHandlers[sb] = completed;

            // A dispatched start waits for the delay plus 0.01 seconds on a DispatcherTimer before
            // calling Begin. With a delay of 0.5, the storyboard starts after 0.51 seconds. The
            // storyboard's own BeginTime is left as it is on this path.
            if(dispatchedStart)
            {
                var startTimer = new DispatcherTimer();
                startTimer.Interval = TimeSpan.FromSeconds(0.01 + delay);

                EventHandler timerHandler = null;

                // The tick fires once: it stops the timer, unhooks itself and forgets the pending
                // entry before calling Begin.
                timerHandler = (s, e) =>
                {
                    startTimer.Stop();
                    startTimer.Tick -= timerHandler;
                    timerHandler = null;
                    pendingStarts.Remove(sb);
                    sb.Begin();
                };

                startTimer.Tick += timerHandler;

                pendingStarts[sb] = startTimer;
                startTimer.Start();
            }
            else
            {
                // A direct start puts the delay into the storyboard's BeginTime, so the clock
                // starts now and the children begin after the delay.
                sb.BeginTime = TimeSpan.FromSeconds(delay);
                sb.Begin();
            }
        }

        /// <summary>
        /// Builds one key-frame timeline per target property for a shared-interpolator context. The
        /// interpolator's progress is mapped onto the summed distance of all descriptors, walked in
        /// list order, so each descriptor moves only once the ones before it have reached their To.
        /// For example, descriptors 0 to 100 and 0 to 50 total 150; at linear progress 0.8 the
        /// distance is 120, so the first is pinned at 100 and the second sits at 20.
        /// </summary>
        private List<DoubleAnimationUsingKeyFrames> CreateMultiPartAnimation(AnimationContextWithSharedInterpolator multiPartAnimationContext)
        {
            var animations = new Dictionary<AnimationDescriptor, DoubleAnimationUsingKeyFrames>();
            var overallWayToGo = 0.0;

            // Descriptors on the same object and property share one timeline, and the dictionary
            // maps each descriptor to that shared timeline. Adding the same descriptor instance
            // twice throws, because Dictionary.Add rejects a duplicate key.
            foreach(var target in multiPartAnimationContext.Animations.GroupBy(a=>new { a.AnimationObject, a.AnimationProperty}))
            {
                var animation = new DoubleAnimationUsingKeyFrames();

                foreach(var a in target)
                {
                    // GetPath supplies the getter used when From is unset, so the start value is
                    // read from the property at build time. Only absolute distances count, so a
                    // move down adds as much as a move up.
                    GetPath(a);
                    var from = a.From == null ? a.GetValueAction() : (double)a.From;
                    var wayToGo = Math.Abs(from - a.To);
                    overallWayToGo += wayToGo;
                    animations.Add(a, animation);
                }

            }

            // The frame count is Duration times frames per second, rounded up: 2 seconds at 30 fps
            // gives 60, and the loop writes frames 0 to 60. When FramePerSeconds has no value the
            // product is null and 50 frames are used. Zero is raised to one so progress never
            // divides by zero.
            int frames = (int)Math.Ceiling((multiPartAnimationContext.Duration * multiPartAnimationContext.CommonInterpolator.FramePerSeconds) ?? 50);

            if(frames==0)
            {
                frames = 1;
            }

            var currentTarget = 0.0;
            var currentValue = 0.0;
            DoubleAnimationUsingKeyFrames currentAnimation = null;

            double completedWayToGo = 0;

            var completed = false;
            int currentIndex = 0;

            // The walk starts on the first descriptor in list order, not group order, from its
            // From or else its current property value.
            var currentDescriptor = multiPartAnimationContext.Animations[0];

            currentValue = currentDescriptor.From.HasValue ? currentDescriptor.From.Value : currentDescriptor.GetValueAction();
            currentTarget = currentDescriptor.To;
            currentAnimation = animations[currentDescriptor];

            for (int i = 0; i <= frames; i++)
            {
                completed = false;

                // Frames within a descriptor's run are linear, so the value glides between
                // samples. The first frame after switching to a new descriptor is discrete, so
                // that descriptor jumps straight to its start value.
                DoubleKeyFrame keyFrame = null;
                keyFrame = new LinearDoubleKeyFrame();

                var progress = i / ((double)frames);
                keyFrame.KeyTime = TimeSpan.FromSeconds(progress * multiPartAnimationContext.Duration);

                // The interpolated distance along the whole path, minus what earlier descriptors
                // already covered, is how far the current descriptor has moved. A negative result,
                // as from an interpolator that dips below zero, is clamped to 0.
                var normalized = multiPartAnimationContext.CommonInterpolator.GetInterpolatedValue(progress) * overallWayToGo;

                normalized -= completedWayToGo;

                if (normalized < 0)
                {
                    normalized = 0;
                }

                // Moves the current descriptor toward its target by the remaining distance, upward
                // or downward depending on where the target lies. If the value would pass the
                // target, the descriptor is finished and the excess carries into the next one, so
                // one frame can cross several descriptors. When start equals target, any positive
                // distance finishes it at once with nothing covered.
                while (!completed)
                {
                    bool abort = false;
                    if (currentValue < currentTarget)
                    {
                        keyFrame.Value = currentValue + normalized;

                        if (keyFrame.Value <= currentTarget)
                        {
                            completed = true;
                        }
                        else
                        {
                            abort = true;
                        }
                    }
                    else
                    {
                        keyFrame.Value = currentValue - normalized;

                        if (keyFrame.Value >= currentTarget)
                        {
                            completed = true;
                        }
                        else
                        {
                            abort = true;
                        }
                    }

                    // The finished descriptor's full span counts as covered, and whatever distance
                    // is left after it becomes the movement of the next descriptor in this same
                    // frame.
                    if(abort)
                    {
                        var finishedWayToGo = Math.Abs(currentTarget - currentValue);
                        completedWayToGo += finishedWayToGo;

                        normalized -= finishedWayToGo;
                        if(normalized < 0)
                        {
                            normalized = 0;
                        }

                        // Every branch here adds a discrete frame at this key time that pins the
                        // finished descriptor's timeline at its To, so it holds that value while
                        // the next descriptor moves.
                        if (overallWayToGo > 0)
                        {
                            var completedRatio = completedWayToGo / overallWayToGo;

                            var normalizedProgress = multiPartAnimationContext.CommonInterpolator.GetNormalizedTime(completedRatio);
                            if(normalizedProgress==-1)
                            {
                                AddKeyFrameToAnimation(keyFrame.KeyTime, currentDescriptor.To, currentAnimation);
                            }
                            else
                            {
                                AddKeyFrameToAnimation(keyFrame.KeyTime, currentDescriptor.To, currentAnimation);
                            }


                        }
                        else
                        {
                            AddKeyFrameToAnimation(keyFrame.KeyTime, currentDescriptor.To, currentAnimation);
                        }

                        // Switches to the next descriptor in list order, reading its start value
                        // now, and keeps looping with the leftover distance. On the last
                        // descriptor the value is clamped to its target instead, so an
                        // interpolator that passes 1 cannot push the end past To.
                        if(multiPartAnimationContext.Animations.Count-1 > currentIndex)
                        {
                            currentIndex += 1;
                            currentDescriptor = multiPartAnimationContext.Animations[currentIndex];
                            currentAnimation = animations[currentDescriptor];
                            currentValue = currentDescriptor.From == null ? currentDescriptor.GetValueAction() : (double)(currentDescriptor.From);
                            currentTarget = currentDescriptor.To;

                            completed = false;

                            keyFrame = new DiscreteDoubleKeyFrame();

                            keyFrame.KeyTime = TimeSpan.FromSeconds(progress * multiPartAnimationContext.Duration);

                        }
                        else
                        {
                            keyFrame.Value = currentTarget;
                            completed = true;
                        }
                    }
                }

                // The frame lands on the timeline of whichever descriptor is current after the
                // loop, which may differ from the one the frame started on.
                currentAnimation.KeyFrames.Add(keyFrame);

            }

            var list = new List<DoubleAnimationUsingKeyFrames>();

            // Emits each shared timeline once. A timeline that already has a target property was
            // emitted by an earlier descriptor of its group, so the first descriptor of each group
            // in list order sets its target and path.
            for(int i = 0; i < multiPartAnimationContext.Animations.Count;i++ )
            {
                var animationDescriptor = multiPartAnimationContext.Animations[i];
                var animation = animations[animationDescriptor];

                var hasTarget = false;

                hasTarget = !(Storyboard.GetTargetProperty(animation)==null);

                if(!hasTarget)
                {
                    animation.FillBehavior = FillBehavior.HoldEnd;
                    Storyboard.SetTarget(animation, animationDescriptor.AnimationObject);
                    Storyboard.SetTargetProperty(animation, new PropertyPath(animationDescriptor.PropertyPath));
                    list.Add(animation);
                }
            }

            return list;
        }

        /// <summary>
        /// Adds a discrete frame so the timeline snaps to the given value at that time. The
        /// timeline must be a DoubleAnimationUsingKeyFrames, or the cast throws.
        /// </summary>
        private void AddKeyFrameToAnimation(KeyTime keyTime, double to, Timeline currentAnimation)
        {
            var secondKeyFrame = new DiscreteDoubleKeyFrame();
            secondKeyFrame.KeyTime = keyTime;
            secondKeyFrame.Value = to;
            ((DoubleAnimationUsingKeyFrames)currentAnimation).KeyFrames.Add((DoubleKeyFrame)secondKeyFrame);
        }

        /// <summary>
        /// Builds the timeline for one descriptor, with GetPath filling the property path and
        /// actions first. A RuntimeInterpolator yields a DoubleAnimation with its easing function,
        /// and any other interpolator yields sampled key frames. HoldEnd keeps the final value
        /// after the duration until the storyboard is stopped, and any repeat setting becomes the
        /// timeline's RepeatBehavior.
        /// </summary>
        private Timeline CreateAnimation(AnimationDescriptor descriptor)
        {
            Timeline animation = null;

            GetPath(descriptor);

            if (descriptor.Interpolator is RuntimeInterpolator)
            {
                animation = CreateAnimationWithRuntimeInterpolator(descriptor);
            }
            else
            {
                animation = CreateAnimationWithCustomInterpolator(descriptor);
            }

            Storyboard.SetTarget(animation, descriptor.AnimationObject);
            Storyboard.SetTargetProperty(animation, new PropertyPath(descriptor.PropertyPath));
            animation.Duration = TimeSpan.FromSeconds(descriptor.Duration);
            animation.FillBehavior = FillBehavior.HoldEnd;

            if (descriptor.RepeatBehavior != null)
            {
                animation.RepeatBehavior = descriptor.RepeatBehavior.CreateRepeatBehavior();
            }

            return animation;
        }

        /// <summary>
        /// Merges two or more descriptors on the same target property into one key-frame timeline.
        /// Each descriptor's frames are shifted by its Delay, and the timeline runs until the
        /// latest Delay plus Duration. For example, delay 0 with duration 1 and delay 1.5 with
        /// duration 0.5 give 2 seconds. All descriptors must share the first one's repeat setting,
        /// because the merged timeline carries only one RepeatBehavior.
        /// </summary>
        private Timeline CreateAnimation(List<AnimationDescriptor> descriptors)
        {
            if(descriptors.Count < 2)
            {
                throw new ArgumentException("Only two or more descriptors can be merged.");
            }

            var animation = new DoubleAnimationUsingKeyFrames();

            AnimationDescriptor firstDescriptor = descriptors.FirstOrDefault();
            GetPath(firstDescriptor);
            TimeSpan duration = TimeSpan.FromSeconds(0);
            RepeatBase currentRepeatBehavior = descriptors.FirstOrDefault().RepeatBehavior;

            foreach (AnimationDescriptor descriptor in descriptors)
            {
                // An eased descriptor becomes two frames. The first is a discrete frame at its
                // Delay, holding From when From is set. The second is an easing frame that reaches
                // To at Delay plus Duration, using the interpolator's easing function.
                if (descriptor.Interpolator is RuntimeInterpolator)
                {
                    var keys = new DiscreteDoubleKeyFrame();
                    keys.KeyTime = TimeSpan.FromSeconds(descriptor.Delay);

                    if (descriptor.From != null)
                    {
                        keys.Value = descriptor.From.Value;
                    }

                    var secondKeyFrame = new EasingDoubleKeyFrame();
                    secondKeyFrame.KeyTime = TimeSpan.FromSeconds(descriptor.Delay) + TimeSpan.FromSeconds(descriptor.Duration);
                    secondKeyFrame.Value = descriptor.To;
                    secondKeyFrame.EasingFunction = ((RuntimeInterpolator)descriptor.Interpolator).GetEasingFunction();

                    animation.KeyFrames.Add(keys);
                    animation.KeyFrames.Add(secondKeyFrame);
                }
                else
                {
                    // GetPath runs for each sampled descriptor, because the key frame generator
                    // reads the start value through its getter when From is unset.
                    GetPath(descriptor);
                    foreach (var keyFrame in GeneratingKeyFramesForCustomInterpolator(descriptor))
                    {
                        // Generated frames start at zero, so adding Delay places them after this
                        // descriptor's delay inside the merged timeline.
                        keyFrame.KeyTime = TimeSpan.FromSeconds(descriptor.Delay) + keyFrame.KeyTime.TimeSpan;
                        animation.KeyFrames.Add(keyFrame);
                    }
                }

                var currentDuration = descriptor.Delay + descriptor.Duration;

                if (currentDuration > duration.TotalSeconds)
                {
                    duration = TimeSpan.FromSeconds(currentDuration);
                }

                // A first descriptor without repeat rejects any later descriptor that has one. A
                // first descriptor with repeat rejects any later setting that is not equal to it.
                if (currentRepeatBehavior == null && descriptor.RepeatBehavior != null)
                {
                    throw new ArgumentException("Repeat not set on every animation with the same target.");
                }

                if (currentRepeatBehavior != null && descriptor.RepeatBehavior.Equals(currentRepeatBehavior) == false)
                {
                    throw new ArgumentException("Different repeat was set on one of the animation with the same target.");
                }
            }

            // The first descriptor supplies target and path, since grouping guarantees that every
            // descriptor in the list shares its object and property.
            Storyboard.SetTarget(animation, firstDescriptor.AnimationObject);
            Storyboard.SetTargetProperty(animation, new PropertyPath(firstDescriptor.PropertyPath));
            animation.Duration = duration;
            animation.FillBehavior = FillBehavior.HoldEnd;

            if (currentRepeatBehavior != null)
            {
                animation.RepeatBehavior = currentRepeatBehavior.CreateRepeatBehavior();
            }

            return animation;
        }

        /// <summary>
        /// When From is unset, the DoubleAnimation starts from the property's current value, so
        /// only an explicit From is copied.
        /// </summary>
        private Timeline CreateAnimationWithRuntimeInterpolator(AnimationDescriptor descriptor)
        {
            var interpolator = descriptor.Interpolator as RuntimeInterpolator;
            var animation = new DoubleAnimation();

            if (descriptor.From!=null)
            {
                animation.From = descriptor.From;
            }

            animation.EasingFunction = interpolator.GetEasingFunction();
            animation.To = descriptor.To;

            return animation;
        }

        /// <summary>
        /// Wraps the generator's frames, which start at zero, into a key-frame timeline. The caller
        /// sets target, duration and repeat afterwards.
        /// </summary>
        private Timeline CreateAnimationWithCustomInterpolator(AnimationDescriptor descriptor)
        {
            var animation = new DoubleAnimationUsingKeyFrames();

            foreach (var keyFrame in GeneratingKeyFramesForCustomInterpolator(descriptor))
            {
                animation.KeyFrames.Add(keyFrame);
            }

            return animation;
        }

        /// <summary>
        /// Samples a custom interpolator into discrete key frames, one per frame tick. The
        /// interpolator's output, nominally 0 to 1, is scaled by the total path length. That
        /// distance is then walked from the start value through any intermediate points to To.
        /// Because the frames are discrete, the value steps at each tick rather than blending
        /// between them.
        /// </summary>
        private List<DoubleKeyFrame> GeneratingKeyFramesForCustomInterpolator(AnimationDescriptor descriptor)
        {
            var keyList = new List<DoubleKeyFrame>();

            var from = descriptor.From == null ? descriptor.GetValueAction() : (double)descriptor.From;
            var wayToGo = 0.0;

            // With intermediate points, the path length is the sum of every leg: from 0 through
            // points 100 and 50 to To 80 gives 100 + 50 + 30 = 180. Without them, it is the plain
            // distance between start and To.
            var intermediateInterpolator = descriptor.Interpolator as IntermediatePointInterpolator;
            if (intermediateInterpolator != null)
            {
                var intermediates = intermediateInterpolator.IntermediatePoints.Length;

                if(intermediates == 0)
                {
                    throw new ArgumentException("The segmented animation should have more then 0 intermediate points.");
                }

                wayToGo += Math.Abs(from - intermediateInterpolator.IntermediatePoints[0]);
                for (int i = 0; i < intermediates-1; i++)
                {
                    wayToGo += Math.Abs(intermediateInterpolator.IntermediatePoints[i] - intermediateInterpolator.IntermediatePoints[i+1]);
                }

                wayToGo += Math.Abs(descriptor.To - intermediateInterpolator.IntermediatePoints[intermediates-1]);
            }
            else
            {
                wayToGo = Math.Abs(from - descriptor.To);
            }

            // Uses the same frame rule as the shared-interpolator path: Duration times frames per
            // second rounded up, 50 when FramePerSeconds has no value, and at least 1.
            int frames = (int)Math.Ceiling((descriptor.Duration * descriptor.Interpolator.FramePerSeconds) ?? 50);

            if (frames == 0)
            {
                frames = 1;
            }

            var currentValue = from;
            // The first target is the first intermediate point when there are any, otherwise To.
            var currentTarget = intermediateInterpolator == null ? descriptor.To : intermediateInterpolator.IntermediatePoints.FirstOrDefault();
            var completedWayToGo = 0.0;

            var completed = false;
            int currentIndex = 0;
            for (int i = 0; i <= frames; i++)
            {
                completed = false;

                DoubleKeyFrame keyFrame = null;
                keyFrame = new DiscreteDoubleKeyFrame();

                var progress = i / ((double)frames);
                keyFrame.KeyTime = TimeSpan.FromSeconds(progress * descriptor.Duration);

                // This is the distance along the path at this progress, minus the legs already
                // finished. It is clamped at 0, so a negative interpolator value holds the current
                // leg's start.
                var normalized = descriptor.Interpolator.GetInterpolatedValue(progress) * wayToGo;

                normalized -= completedWayToGo;

                if (normalized < 0)
                {
                    normalized = 0;
                }

                // Moves along the current leg by the remaining distance. In the 180 example at
                // linear progress 0.75, the distance is 135. The first leg to 100 is passed with
                // 35 left over, and the second leg, moving down from 100 toward 50, yields 65.
                while (!completed)
                {
                    bool abort = false;
                    if (currentValue < currentTarget)
                    {
                        keyFrame.Value = currentValue + normalized;

                        if (keyFrame.Value <= currentTarget)
                        {
                            completed = true;
                        }
                        else
                        {
                            abort = true;
                        }
                    }
                    else
                    {
                        keyFrame.Value = currentValue - normalized;

                        if (keyFrame.Value >= currentTarget)
                        {
                            completed = true;
                        }
                        else
                        {
                            abort = true;
                        }
                    }


                    if(abort)
                    {
                        // Passing a point closes that leg: its length counts as covered, the
                        // leftover distance carries into the next leg, and after the last point
                        // the target becomes To.
                        if (intermediateInterpolator != null)
                        {
                            var finishedWayToGo = Math.Abs(currentTarget - currentValue);
                            completedWayToGo += finishedWayToGo;

                            normalized -= finishedWayToGo;
                            if (normalized < 0)
                            {
                                normalized = 0;
                            }

                            currentValue = currentTarget;
                            currentIndex += 1;
                            currentTarget = intermediateInterpolator.IntermediatePoints.Length <= currentIndex ? descriptor.To : intermediateInterpolator.IntermediatePoints[currentIndex];

                            completed = false;
                        }
                        else
                        {
                            // Without intermediate points an overshoot is clamped to To, so an
                            // interpolator returning more than 1 cannot drive the value beyond the
                            // end.
                            keyFrame.Value = currentTarget;
                            completed = true;
                        }

                    }
                }

                keyList.Add(keyFrame);
            }

            return keyList;
        }

        /// <summary>
        /// Stops the storyboard and leaves the property at To. Stop runs before the value is
        /// written, so the written value is not replaced by the animation. Nothing is written if
        /// the storyboard is missing or already stopped. A pending dispatched start is cancelled
        /// first, so the storyboard will not begin later.
        /// </summary>
        internal void StopAnimationAndReachEndValue(AnimationDescriptor descriptor, bool fireCompleted)
        {
            CancelPendingStart(descriptor.Storyboard);
            if (descriptor.Storyboard != null && descriptor.Storyboard.GetCurrentState() != System.Windows.Media.Animation.ClockState.Stopped)
            {
                descriptor.Storyboard.Stop();

                descriptor.SetValueAction(descriptor.To);
            }

            // Completed is raised only when requested. FireInnerCompleted and the Stopped state
            // happen on each call, even when the storyboard never started.
            if (fireCompleted)
            {
                FireCompleted(descriptor);
            }

            descriptor.FireInnerCompleted();
            descriptor.State = AnimationState.Stopped;
        }

        /// <summary>
        /// Stops the storyboard and restores From when From is set. Without From, the property
        /// keeps whatever value it has once the storyboard is stopped.
        /// </summary>
        internal void StopAnimationAndResetStartValue(AnimationDescriptor descriptor, bool fireCompleted)
        {
            CancelPendingStart(descriptor.Storyboard);
            if (descriptor.Storyboard != null && descriptor.Storyboard.GetCurrentState() != System.Windows.Media.Animation.ClockState.Stopped)
            {
                descriptor.Storyboard.Stop();
                if(descriptor.From!=null)
                {
                    descriptor.SetValueAction((double)descriptor.From);
                }
            }

            if (fireCompleted)
            {
                FireCompleted(descriptor);
            }

            descriptor.FireInnerCompleted();
            descriptor.State = AnimationState.Stopped;
        }

        /// <summary>
        /// Stops the storyboard and keeps the value shown at that moment. Pause freezes the clock
        /// so the getter reads the animated value, and the setter stores it. Only then does Stop
        /// run, which would otherwise drop the animated value. This is also the completion action
        /// set by each RunAnimation overload, so a finished storyboard leaves its end value in
        /// place.
        /// </summary>
        internal void StopAnimationAndKeepValue(AnimationDescriptor descriptor, bool fireCompleted)
        {
            CancelPendingStart(descriptor.Storyboard);
            if (descriptor.Storyboard != null && descriptor.Storyboard.GetCurrentState() != System.Windows.Media.Animation.ClockState.Stopped)
            {
                descriptor.Storyboard.Pause();

                double currentValue = descriptor.GetValueAction();
                descriptor.SetValueAction(currentValue);

                descriptor.Storyboard.Stop();
            }

            if (fireCompleted)
            {
                FireCompleted(descriptor);
            }

            descriptor.FireInnerCompleted();
            descriptor.State = AnimationState.Stopped;
        }

        /// <summary>
        /// Context form of reaching end values: after Stop, each descriptor with a setter receives
        /// its To, passed through SetAnimationValues in list order.
        /// </summary>
        internal void StopAnimationAndReachEndValue(AnimationContextBase animationContext, bool fireCompleted)
        {
            CancelPendingStart(animationContext.Storyboard);
            if (animationContext.Storyboard != null && animationContext.Storyboard.GetCurrentState() != System.Windows.Media.Animation.ClockState.Stopped)
            {
                animationContext.Storyboard.Stop();

                List<double> values = new List<double>();
                foreach(var animation in animationContext.Animations)
                {
                    if (animation.SetValueAction != null)
                    {
                        values.Add(animation.To);
                    }
                }

                SetAnimationValues(animationContext, values);
            }

            if (fireCompleted)
            {
                animationContext.FireCompleted();
            }

            animationContext.FireInnerCompleted();
            animationContext.State = AnimationState.Stopped;
        }

        /// <summary>
        /// Context form of resetting: each descriptor with a setter is written, using From when set
        /// and 0 when it is unset. The single-descriptor form instead leaves such a property alone.
        /// </summary>
        internal void StopAnimationAndResetStartValue(AnimationContextBase animationContext, bool fireCompleted)
        {
            CancelPendingStart(animationContext.Storyboard);
            if (animationContext.Storyboard != null && animationContext.Storyboard.GetCurrentState() != System.Windows.Media.Animation.ClockState.Stopped)
            {
                animationContext.Storyboard.Stop();
                List<double> values = new List<double>();
                foreach (var animation in animationContext.Animations)
                {
                    if (animation.SetValueAction != null)
                    {
                        values.Add(animation.From == null ? 0 : (double)animation.From);
                    }
                }

                SetAnimationValues(animationContext, values);
            }

            if (fireCompleted)
            {
                animationContext.FireCompleted();
            }

            animationContext.FireInnerCompleted();
            animationContext.State = AnimationState.Stopped;
        }

        /// <summary>
        /// Context form of keeping values: pause, read each getter, write the values back, then
        /// stop, so the whole group stays where it was shown.
        /// </summary>
        internal void StopAnimationAndKeepValue(AnimationContextBase animationContext, bool fireCompleted)
        {
            CancelPendingStart(animationContext.Storyboard);
            if (animationContext.Storyboard != null && animationContext.Storyboard.GetCurrentState() != System.Windows.Media.Animation.ClockState.Stopped)
            {
                animationContext.Storyboard.Pause();

                var values = GetAnimationValues(animationContext);

                SetAnimationValues(animationContext, values);

                animationContext.Storyboard.Stop();
            }

            if (fireCompleted)
            {
                animationContext.FireCompleted();
            }

            animationContext.FireInnerCompleted();
            animationContext.State = AnimationState.Stopped;
        }

        /// <summary>
        /// Reads current values in list order, skipping descriptors without a getter.
        /// SetAnimationValues matches values by position, so both filters must pick the same
        /// descriptors; GetPath's branches set getter and setter together.
        /// </summary>
        private List<double> GetAnimationValues(AnimationContextBase context)
        {
            var values = new List<double>();

            foreach(var animation in context.Animations)
            {
                if(animation.GetValueAction!=null)
                {
                    double currentValue = animation.GetValueAction();
                    values.Add(currentValue);
                }
            }

            return values;
        }

        /// <summary>
        /// Writes values by position, advancing the index only for descriptors with a setter. The
        /// list needs one value for each such descriptor, or the index runs past its end.
        /// </summary>
        private void SetAnimationValues(AnimationContextBase context, List<double> currentValues)
        {
            int index = 0;
            foreach(var animation in context.Animations)
            {
                if (animation.SetValueAction != null)
                {
                    double currentValue = currentValues[index];
                    animation.SetValueAction(currentValue);
                    index++;
                }
            }
        }


        /// <summary>
        /// Raises the descriptor's Completed callback when one is set.
        /// </summary>
        private void FireCompleted(AnimationDescriptor descriptor)
        {
            if (descriptor.Completed != null)
            {
                descriptor.Completed();
            }
        }

        /// <summary>
        /// Stops a dispatched start that has not yet begun, so its Begin never runs. A null
        /// storyboard, or one with no pending timer, is ignored.
        /// </summary>
        private void CancelPendingStart(Storyboard sb)
        {
            DispatcherTimer timer;
            if (sb != null && pendingStarts.TryGetValue(sb, out timer))
            {
                timer.Stop();
                pendingStarts.Remove(sb);
            }
        }

        /// <summary>
        /// Fills PropertyPath, the getter and the setter for an enum property. The target can be
        /// the transform or projection itself, which takes a short path. It can also be a UIElement
        /// whose RenderTransform or Projection has a supported type, which takes a nested path. The
        /// closures read AnimationObject when they run, so they follow whatever object the
        /// descriptor holds at that time. Custom returns unchanged, leaving path and actions to the
        /// caller, and any other combination throws.
        /// </summary>
        private void GetPath(AnimationDescriptor descriptor)
        {
            var animationProperty = descriptor.AnimationProperty;
            var target = descriptor.AnimationObject;

            if (animationProperty == EnumAnimationProperties.Opacity)
            {
                descriptor.PropertyPath = "Opacity";
                descriptor.GetValueAction = () => (descriptor.AnimationObject as UIElement).Opacity;
                descriptor.SetValueAction = (d) => { (descriptor.AnimationObject as UIElement).Opacity = d; };
                return;
            }
            if (animationProperty == EnumAnimationProperties.TranslateX)
            {
                if (target is TranslateTransform)
                {
                    descriptor.PropertyPath = "X";
                    descriptor.GetValueAction = () => (descriptor.AnimationObject as TranslateTransform).X;
                    descriptor.SetValueAction = (d) => { (descriptor.AnimationObject as TranslateTransform).X = d; };
                }
                else if (target is CompositeTransform)
                {
                    descriptor.PropertyPath = "TranslateX";
                    descriptor.GetValueAction = () => (descriptor.AnimationObject as CompositeTransform).TranslateX;
                    descriptor.SetValueAction = (d) => { (descriptor.AnimationObject as CompositeTransform).TranslateX = d; };
                }
                else if (target is UIElement)
                {
                    // For an element, the transform type is checked now, while GetPath runs. The
                    // getter and setter re-read RenderTransform on each call.
                    var element = target as UIElement;

                    if (element.RenderTransform == null)
                    {
                        throw new Exception("Rendertransform is not set");
                    }

                    if (element.RenderTransform is TranslateTransform)
                    {
                        descriptor.PropertyPath = "(UIElement.RenderTransform).(TranslateTransform.X)";
                        descriptor.GetValueAction = () => ((descriptor.AnimationObject as UIElement).RenderTransform as TranslateTransform).X;
                        descriptor.SetValueAction = (d) => { ((descriptor.AnimationObject as UIElement).RenderTransform as TranslateTransform).X = d; };
                    }
                    else if (element.RenderTransform is CompositeTransform)
                    {
                        descriptor.PropertyPath = "(UIElement.RenderTransform).(CompositeTransform.TranslateX)";
                        descriptor.GetValueAction = () => ((descriptor.AnimationObject as UIElement).RenderTransform as CompositeTransform).TranslateX;
                        descriptor.SetValueAction = (d) => { ((descriptor.AnimationObject as UIElement).RenderTransform as CompositeTransform).TranslateX = d; };
                    }
                    else
                    {
                        throw new NotSupportedException("The current RenderTransform is not supported by the specified object");
                    }

                }
                else
                {
                    throw new NotSupportedException("The current animation property is not supported on the specified object");
                }
            }
            else if (animationProperty == EnumAnimationProperties.TranslateY)
            {
                if (target is TranslateTransform)
                {
                    descriptor.PropertyPath = "Y";
                    descriptor.GetValueAction = () => (descriptor.AnimationObject as TranslateTransform).Y;
                    descriptor.SetValueAction = (d) => { (descriptor.AnimationObject as TranslateTransform).Y = d; };
                }
                else if (target is CompositeTransform)
                {
                    descriptor.PropertyPath = "TranslateY";
                    descriptor.GetValueAction = () => (descriptor.AnimationObject as CompositeTransform).TranslateY;
                    descriptor.SetValueAction = (d) => { (descriptor.AnimationObject as CompositeTransform).TranslateY = d; };
                }
                else if (target is UIElement)
                {
                    var element = target as UIElement;

                    if (element.RenderTransform == null)
                    {
                        throw new Exception("Rendertransform is not set");
                    }

                    if (element.RenderTransform is TranslateTransform)
                    {
                        descriptor.PropertyPath = "(UIElement.RenderTransform).(TranslateTransform.Y)";
                        descriptor.GetValueAction = () => ((descriptor.AnimationObject as UIElement).RenderTransform as TranslateTransform).Y;
                        descriptor.SetValueAction = (d) => { ((descriptor.AnimationObject as UIElement).RenderTransform as TranslateTransform).Y = d; };
                    }
                    else if (element.RenderTransform is CompositeTransform)
                    {
                        descriptor.PropertyPath = "(UIElement.RenderTransform).(CompositeTransform.TranslateY)";
                        descriptor.GetValueAction = () => ((descriptor.AnimationObject as UIElement).RenderTransform as CompositeTransform).TranslateY;
                        descriptor.SetValueAction = (d) => { ((descriptor.AnimationObject as UIElement).RenderTransform as CompositeTransform).TranslateY = d; };
                    }
                    else
                    {
                        throw new NotSupportedException("The current RenderTransform is not supported by the specified object");
                    }

                }
                else
                {
                    throw new NotSupportedException("The current animation property is not supported on the specified object");
                }
            }
            else if (animationProperty == EnumAnimationProperties.ScaleY)
            {
                if (target is ScaleTransform)
                {
                    descriptor.PropertyPath = "ScaleY";
                    descriptor.GetValueAction = () => (descriptor.AnimationObject as ScaleTransform).ScaleY;
                    descriptor.SetValueAction = (d) => { (descriptor.AnimationObject as ScaleTransform).ScaleY = d; };
                }
                else if (target is CompositeTransform)
                {
                    // A CompositeTransform exposes the same ScaleY name as a ScaleTransform, so
                    // both take the short path.
                    descriptor.PropertyPath = "ScaleY";
                    descriptor.GetValueAction = () => (descriptor.AnimationObject as CompositeTransform).ScaleY;
                    descriptor.SetValueAction = (d) => { (descriptor.AnimationObject as CompositeTransform).ScaleY = d; };
                }
                else if (target is UIElement)
                {
                    var element = target as UIElement;

                    if (element.RenderTransform == null)
                    {
                        throw new Exception("RenderTransform is not set");
                    }

                    if (element.RenderTransform is ScaleTransform)
                    {
                        descriptor.PropertyPath = "(UIElement.RenderTransform).(ScaleTransform.ScaleY)";
                        descriptor.GetValueAction = () => ((descriptor.AnimationObject as UIElement).RenderTransform as ScaleTransform).ScaleY;
                        descriptor.SetValueAction = (d) => { ((descriptor.AnimationObject as UIElement).RenderTransform as ScaleTransform).ScaleY = d; };
                    }
                    else if (element.RenderTransform is CompositeTransform)
                    {
                        descriptor.PropertyPath = "(UIElement.RenderTransform).(CompositeTransform.ScaleY)";
                        descriptor.GetValueAction = () => ((descriptor.AnimationObject as UIElement).RenderTransform as CompositeTransform).ScaleY;
                        descriptor.SetValueAction = (d) => { ((descriptor.AnimationObject as UIElement).RenderTransform as CompositeTransform).ScaleY = d; };
                    }
                    else
                    {
                        throw new NotSupportedException("The current RenderTransform is not supported by the specified object");
                    }
                }
                else
                {
                    throw new NotSupportedException("The current animation property is not supported on the specified object");
                }
            }
            else if (animationProperty == EnumAnimationProperties.ScaleX)
            {
                if (target is ScaleTransform)
                {
                    descriptor.PropertyPath = "ScaleX";
                    descriptor.GetValueAction = () => (descriptor.AnimationObject as ScaleTransform).ScaleX;
                    descriptor.SetValueAction = (d) => { (descriptor.AnimationObject as ScaleTransform).ScaleX = d; };
                }
                else if (target is CompositeTransform)
                {
                    descriptor.PropertyPath = "ScaleX";
                    descriptor.GetValueAction = () => (descriptor.AnimationObject as CompositeTransform).ScaleX;
                    descriptor.SetValueAction = (d) => { (descriptor.AnimationObject as CompositeTransform).ScaleX = d; };
                }
                else if (target is UIElement)
                {
                    var element = target as UIElement;

                    if (element.RenderTransform == null)
                    {
                        throw new Exception("RenderTransform is not set");
                    }

                    if (element.RenderTransform is ScaleTransform)
                    {
                        descriptor.PropertyPath = "(UIElement.RenderTransform).(ScaleTransform.ScaleX)";
                        descriptor.GetValueAction = () => ((descriptor.AnimationObject as UIElement).RenderTransform as ScaleTransform).ScaleX;
                        descriptor.SetValueAction = (d) => { ((descriptor.AnimationObject as UIElement).RenderTransform as ScaleTransform).ScaleX = d; };
                    }
                    else if (element.RenderTransform is CompositeTransform)
                    {
                        descriptor.PropertyPath = "(UIElement.RenderTransform).(CompositeTransform.ScaleX)";
                        descriptor.GetValueAction = () => ((descriptor.AnimationObject as UIElement).RenderTransform as CompositeTransform).ScaleX;
                        descriptor.SetValueAction = (d) => { ((descriptor.AnimationObject as UIElement).RenderTransform as CompositeTransform).ScaleX = d; };
                    }
                    else
                    {
                        throw new NotSupportedException("The current RenderTransform is not supported by the specified object");
                    }

                }
                else
                {
                    throw new NotSupportedException("The current animation property is not supported on the specified object");
                }
            }
            else if (animationProperty == EnumAnimationProperties.RotateX)
            {
                // Rotations need a PlaneProjection, either as the target itself or as the
                // element's Projection. Other projection types are rejected.
                if (target is PlaneProjection)
                {
                    descriptor.PropertyPath = "RotationX";
                    descriptor.GetValueAction = () => (descriptor.AnimationObject as PlaneProjection).RotationX;
                    descriptor.SetValueAction = (d) => { (descriptor.AnimationObject as PlaneProjection).RotationX = d; };
                }
                else if (target is UIElement)
                {
                    var element = target as UIElement;

                    if (element.Projection == null)
                    {
                        throw new Exception("Projection is not set");
                    }

                    if (element.Projection is PlaneProjection)
                    {
                        descriptor.PropertyPath = "(UIElement.Projection).(PlaneProjection.RotationX)";
                        descriptor.GetValueAction = () => ((descriptor.AnimationObject as UIElement).Projection as PlaneProjection).RotationX;
                        descriptor.SetValueAction = (d) => { ((descriptor.AnimationObject as UIElement).Projection as PlaneProjection).RotationX = d; };
                    }
                    else
                    {
                        throw new NotSupportedException("The current Projection is not supported by the specified object");
                    }

                }
                else
                {
                    throw new NotSupportedException("The current animation property is not supported on the specified object");
                }
            }
            else if (animationProperty == EnumAnimationProperties.RotateY)
            {
                if (target is PlaneProjection)
                {
                    descriptor.PropertyPath = "RotationY";
                    descriptor.GetValueAction = () => (descriptor.AnimationObject as PlaneProjection).RotationY;
                    descriptor.SetValueAction = (d) => { (descriptor.AnimationObject as PlaneProjection).RotationY = d; };
                }
                else if (target is UIElement)
                {
                    var element = target as UIElement;

                    if (element.Projection == null)
                    {
                        throw new Exception("Projection is not set");
                    }

                    if (element.Projection is PlaneProjection)
                    {
                        descriptor.PropertyPath = "(UIElement.Projection).(PlaneProjection.RotationY)";
                        descriptor.GetValueAction = () => ((descriptor.AnimationObject as UIElement).Projection as PlaneProjection).RotationY;
                        descriptor.SetValueAction = (d) => { ((descriptor.AnimationObject as UIElement).Projection as PlaneProjection).RotationY = d; };
                    }
                    else
                    {
                        throw new NotSupportedException("The current Projection is not supported by the specified object");
                    }
                }
                else
                {
                    throw new NotSupportedException("The current animation property is not supported on the specified object");
                }
            }
            else if (animationProperty == EnumAnimationProperties.RotateZ)
            {
                if (target is PlaneProjection)
                {
                    descriptor.PropertyPath = "RotationZ";
                    descriptor.GetValueAction = () => (descriptor.AnimationObject as PlaneProjection).RotationZ;
                    descriptor.SetValueAction = (d) => { (descriptor.AnimationObject as PlaneProjection).RotationZ = d; };
                }
                else if (target is UIElement)
                {
                    var element = target as UIElement;

                    if (element.Projection == null)
                    {
                        throw new Exception("Projection is not set");
                    }

                    if (element.Projection is PlaneProjection)
                    {
                        descriptor.PropertyPath = "(UIElement.Projection).(PlaneProjection.RotationZ)";
                        descriptor.GetValueAction = () => ((descriptor.AnimationObject as UIElement).Projection as PlaneProjection).RotationZ;
                        descriptor.SetValueAction = (d) => { ((descriptor.AnimationObject as UIElement).Projection as PlaneProjection).RotationZ = d; };
                    }
                    else
                    {
                        throw new NotSupportedException("The current Projection is not supported by the specified object");
                    }
                }
                else
                {
                    throw new NotSupportedException("The current animation property is not supported on the specified object");
                }
            }
            else if(animationProperty == EnumAnimationProperties.Custom)
            {
                return;
            }
            else
            {
                throw new NotSupportedException("The current animation property is not supported on the specified object");
            }
        }
    }
}
