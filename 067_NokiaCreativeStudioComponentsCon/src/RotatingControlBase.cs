/*
 * A user control base that rotates its inner elements to match the page orientation and plays
 * orientation-specific storyboards to show or hide itself, with each transition exposed as an
 * awaitable task. On load it builds one orientation storyboard that drives a shared
 * RotateTransform on RotationElements and a shared CompositeTransform on RotationContainers.
 * Orientation changes that arrive before load are stored and applied then. ShowPanelAsync and
 * HidePanelAsync pick the storyboard for CurrentOrientation, hook its Completed event and finish a
 * TaskCompletionSource from that handler. StopTransitionAndHide stops either storyboard, resolves
 * the pending tasks with false and collapses the control.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Phone.Controls;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.ViewModel.AutofacIntegration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Nokia.CreativeStudio.Components.Controls
{
    public class RotatingControlBase : AutofacAwareUserControl
    {
        /// <summary>
        /// Built in CreateOrientationAnimation, so it is null until the control has loaded;
        /// UpdateOrientation depends on it.
        /// </summary>
        protected Storyboard StoryboardOrientation;
        /// <summary>
        /// Used by GetTransitionDuration only while the control is visible; a hidden control
        /// rotates instantly.
        /// </summary>
        private readonly TimeSpan TransitionDuration;
        private DoubleAnimation _btnOrientationAnimation;
        protected DoubleAnimation BtnWrapElementOrientationAnimation;
        protected PageOrientation CurrentOrientation;

        protected Storyboard StoryboardShowLandscapeRight;
        protected Storyboard StoryboardShowLandscapeLeft;
        protected Storyboard StoryboardShowPortrait;
        /// <summary>
        /// Replaced on each ShowPanelAsync call and resolved by ShowStoryboardOnCompleted with true
        /// or by StopTransitionAndHide with false.
        /// </summary>
        private TaskCompletionSource<bool> _showTransitionTaskCompletionSource;
        /// <summary>
        /// Remembers the running show storyboard so its Completed handler can be detached and
        /// StopTransitionAndHide can stop it.
        /// </summary>
        private Storyboard _showStoryboard;

        protected Storyboard StoryboardHideLandscapeRight;
        protected Storyboard StoryboardHideLandscapeLeft;
        protected Storyboard StoryboardHidePortrait;
        private TaskCompletionSource<bool> _hideTransitionTaskCompletionSource;
        private Storyboard _hideStoryboard;
        /// <summary>
        /// Kept so HideStoryboardOnCompleted, which runs after the animation, can report false if
        /// cancellation was requested meanwhile.
        /// </summary>
        private CancellationToken _hideStoryboardCancellationToken;

        /// <summary>
        /// Besides tracking the shown state, this decides whether visual state changes and
        /// rotations are animated.
        /// </summary>
        public bool IsVisible { get; private set; }

        public bool IsInTransition { get; private set; }

        public ToolGroupId UiControlId { get; protected set; } 
        protected List<UIElement> RotationElements { get; set; }

        protected List<UIElement> RotationContainers { get; set; }

        /// <summary>
        /// Orientation requested before Loaded cannot be applied yet because the storyboard and
        /// animations do not exist; these two flags defer it.
        /// </summary>
        private bool _controlIsLoaded;
        private bool _updateOrientationWhenControlIsLoaded;

        /// <summary>
        /// Constructor
        /// </summary>
        protected RotatingControlBase()
        {
            Loaded += RotatingControlBase_Loaded;
            Unloaded += ReleaseDataContext;

            TransitionDuration = TimeSpan.FromMilliseconds(500);
        }

        private void ReleaseDataContext(object sender, RoutedEventArgs e)
        {
            DataContext = null;
        }

        private void RotatingControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes the animation setup run once per instance, even if the
            // control is unloaded and loaded again.
            Loaded -= RotatingControlBase_Loaded;
            CreateOrientationAnimation();

            _controlIsLoaded = true;

            // Applies the orientation that OnOrientationChanged stored while the control was not
            // loaded.
            if (_updateOrientationWhenControlIsLoaded)
            {
                UpdateOrientation(CurrentOrientation);
            }
        }

        protected virtual void CreateOrientationAnimation()
        {
            StoryboardOrientation = new Storyboard();

            var btnOrientationTransform = new RotateTransform{Angle = 0};
            var btnWrapElementTransform = new CompositeTransform {Rotation = 0};
            // One transform instance is shared by every element in each list, so a single
            // animation rotates them all together. Both lists must be assigned by a derived class
            // before Loaded, or ForEach throws on null.
            SetTransformsToElements(RotationElements, RotationContainers, btnOrientationTransform,
                btnWrapElementTransform);

            // Create orientation animation for CompositeTransform orientation
            BtnWrapElementOrientationAnimation = new DoubleAnimation();
            Storyboard.SetTarget(BtnWrapElementOrientationAnimation, btnWrapElementTransform);
            Storyboard.SetTargetProperty(BtnWrapElementOrientationAnimation,
                new PropertyPath(CompositeTransform.RotationProperty));
            // Zero duration makes the containers jump at once while the inner elements ease.
            // Example for LandscapeRight on a visible control: containers go straight to 90 while
            // elements animate from 0 to -90 over 500 ms.
            BtnWrapElementOrientationAnimation.Duration = TimeSpan.FromSeconds(0);
            StoryboardOrientation.Children.Add(BtnWrapElementOrientationAnimation);

            // Create orientation animation for RotateTransform orientation
            _btnOrientationAnimation = new DoubleAnimation();
            Storyboard.SetTarget(_btnOrientationAnimation, btnOrientationTransform);
            Storyboard.SetTargetProperty(_btnOrientationAnimation, new PropertyPath(RotateTransform.AngleProperty));

            // Exponential ease-in-out slows the start and end of the element rotation.
            var easingFunction = new ExponentialEase {EasingMode = EasingMode.EaseInOut};
            _btnOrientationAnimation.EasingFunction = easingFunction;
            StoryboardOrientation.Children.Add(_btnOrientationAnimation);
        }

        /// <summary>
        /// Re-adjust the control to suit the new orientation.
        /// </summary>
        /// <param name="pageOrientation">The new orientation</param>
        public virtual void OnOrientationChanged(PageOrientation pageOrientation)
        {
            if (_controlIsLoaded)
            {
                UpdateOrientation(pageOrientation);
            }
            else
            {
                // Only the orientation is kept here; RotatingControlBase_Loaded applies it through
                // UpdateOrientation.
                _updateOrientationWhenControlIsLoaded = true;
                CurrentOrientation = pageOrientation;
            }
        }

        protected virtual void UpdateOrientation(PageOrientation pageOrientation)
        {
            // Pausing halts an unfinished rotation before the animations get new To values.
            StoryboardOrientation.Pause();

            double orientationDegrees;   // orientation of RotateTransform
            double wrapperOrientationDegrees;  // orientation of CompositeTransform

            // Generic Landscape is treated as LandscapeLeft. The element angle is always the
            // negative of the container angle, so containers turn the layout while the elements
            // counter-rotate, e.g. LandscapeLeft gives containers -90 and elements 90.
            switch (pageOrientation)
            {
                case PageOrientation.LandscapeLeft:
                case PageOrientation.Landscape:
                    // Passing IsVisible lets the visual state use its transitions only when the
                    // control is shown.
                    VisualStateManager.GoToState(this, "LandscapeLeft", IsVisible);
                    orientationDegrees = 90;
                    wrapperOrientationDegrees = -90;
                    break;
                case PageOrientation.LandscapeRight:
                    VisualStateManager.GoToState(this, "LandscapeRight", IsVisible);
                    orientationDegrees = -90;
                    wrapperOrientationDegrees = 90;
                    break;
                default:
                    VisualStateManager.GoToState(this, "Portrait", IsVisible);
                    orientationDegrees = 0;
                    wrapperOrientationDegrees = 0;
                    break;
            }

            CurrentOrientation = pageOrientation;

            // Begin orientation transitions
            _btnOrientationAnimation.To = orientationDegrees;
            // Read again on every call because IsVisible can change between orientation changes.
            _btnOrientationAnimation.Duration = GetTransitionDuration();

            BtnWrapElementOrientationAnimation.To = wrapperOrientationDegrees;

            StoryboardOrientation.Begin();
        }

        /// <summary>
        /// Returns zero while hidden so a rotation of an invisible control takes effect
        /// immediately.
        /// </summary>
        protected TimeSpan GetTransitionDuration()
        {
            if (IsVisible)
            {
                return TransitionDuration;
            }
            return TimeSpan.FromSeconds(0);
        }

        protected static void SetTransformsToElements(List<UIElement> rotationElements, List<UIElement> containers, 
            RotateTransform rotateTransform, CompositeTransform compositeTransform)
        {
            // An origin of 0.5, 0.5 makes each element rotate about its own centre instead of its
            // top-left corner.
            const double defaultRenderTransformOriginValue = 0.5;
            var renderTransformOrigin = new Point(defaultRenderTransformOriginValue, defaultRenderTransformOriginValue);
            rotationElements.ForEach(element =>
            {
                element.RenderTransform = rotateTransform;
                element.RenderTransformOrigin = renderTransformOrigin;
            });
            containers.ForEach(container =>
            {
                container.RenderTransform = compositeTransform;
                container.RenderTransformOrigin = renderTransformOrigin;
            });
        }

        /// <summary>
        /// Only the visual state is switched; unlike UpdateOrientation, the rotation transforms and
        /// CurrentOrientation stay as they are.
        /// </summary>
        public virtual void ResetViewState(PageOrientation pageOrientation)
        {
            switch (pageOrientation)
            {
                case PageOrientation.LandscapeLeft:
                case PageOrientation.Landscape:
                    VisualStateManager.GoToState(this, "LandscapeLeft", IsVisible);
                    break;
                case PageOrientation.LandscapeRight:
                    VisualStateManager.GoToState(this, "LandscapeRight", IsVisible);
                    break;
                default:
                    VisualStateManager.GoToState(this, "Portrait", IsVisible);
                    break;
            }
        }

        public virtual async Task<bool> ShowPanelAsync()
        {
            IsInTransition = true;
            // The control is made visible before the animation starts so the show storyboard is
            // seen playing.
            Visibility = Visibility.Visible;
            IsVisible = true;

            _showTransitionTaskCompletionSource = new TaskCompletionSource<bool>();

            // Uses the orientation last applied or stored, so the slide-in direction matches the
            // current layout.
            switch (CurrentOrientation)
            {
                case PageOrientation.LandscapeLeft:
                case PageOrientation.Landscape:
                    _showStoryboard = StoryboardShowLandscapeLeft;                    
                    break;
                case PageOrientation.LandscapeRight:
                    _showStoryboard = StoryboardShowLandscapeRight;
                    break;
                default:
                    _showStoryboard = StoryboardShowPortrait;
                    break;
            }

            // The handler detaches itself, so hooking it on each call does not stack handlers
            // after a completed run.
            _showStoryboard.Completed += ShowStoryboardOnCompleted;

            _showStoryboard.Begin();

            // Completes with true when the storyboard ends, or false if StopTransitionAndHide
            // interrupts it first.
            return await _showTransitionTaskCompletionSource.Task;
        }

        private void ShowStoryboardOnCompleted(object sender, EventArgs eventArgs)
        {
            _showStoryboard.Completed -= ShowStoryboardOnCompleted;
            IsInTransition = false;
            // TrySetResult does not throw if StopTransitionAndHide has already completed the task
            // with false.
            _showTransitionTaskCompletionSource.TrySetResult(true);
        }

        /// <summary>
        /// Hides the panel with different type of transition.
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public virtual async Task<bool> HidePanelAsync(HidingMode mode, CancellationToken cancellationToken = default(CancellationToken))
        {
            IsInTransition = true;

            _hideTransitionTaskCompletionSource = new TaskCompletionSource<bool>();

            _hideStoryboardCancellationToken = cancellationToken;

            // HideAndActivate and HideWithAnimation take the same path here and differ only in
            // what callers do afterwards.
            switch (mode)
            {
                case HidingMode.HideAndActivate:
                case HidingMode.HideWithAnimation:
                    switch (CurrentOrientation)
                    {
                        case PageOrientation.LandscapeLeft:
                        case PageOrientation.Landscape:
                            _hideStoryboard = StoryboardHideLandscapeLeft;
                            break;

                        case PageOrientation.LandscapeRight:
                            _hideStoryboard = StoryboardHideLandscapeRight;
                            break;

                        default:
                            _hideStoryboard = StoryboardHidePortrait;
                            break;
                    }
                    break;
                // Hides at once, ends the transition and returns true.
                case HidingMode.HideWithoutAnimation:
                    // This path returns without touching the task source or the stored token.
                    Visibility = Visibility.Collapsed;
                    IsVisible = false;
                    IsInTransition = false;
                    return true;
                default:
                    throw new ArgumentException("Supported modes are HidingMode.HideWithAnimation, HidingMode.HideWithoutAnimation or HidingMode.HideAndActivate", "mode");
            }

            // A token already cancelled on entry skips the animation: the panel is hidden at once
            // and the task ends with false.
            if (_hideStoryboardCancellationToken.IsCancellationRequested)
            {
                HidePanel();
                IsInTransition = false;
                _hideTransitionTaskCompletionSource.TrySetResult(false);
            }
            else
            {
                // The handler detaches itself in HideStoryboardOnCompleted, keeping one
                // subscription per run.
                _hideStoryboard.Completed += HideStoryboardOnCompleted;

                _hideStoryboard.Begin();
            }
            
            return await _hideTransitionTaskCompletionSource.Task;
        }

        private void HideStoryboardOnCompleted(object sender, EventArgs eventArgs)
        {
            _hideStoryboard.Completed -= HideStoryboardOnCompleted;

            // The control is collapsed only after the hide animation, so the animation stays
            // visible while it plays.
            HidePanel();

            IsInTransition = false;

            // Cancellation is checked only here, once the animation ends; it does not cut the
            // animation short, it just turns the result into false while the panel is still
            // hidden.
            if (_hideStoryboardCancellationToken.IsCancellationRequested)
            {
                _hideTransitionTaskCompletionSource.TrySetResult(false);
            }
            else
            {
                _hideTransitionTaskCompletionSource.TrySetResult(true);
            }
        }

        private void HidePanel()
        {
            // IsInTransition is left to the callers, which clear it themselves.
            Visibility = Visibility.Collapsed;
            IsVisible = false;
        }

        /// <summary>
        /// Stop any transition which is in progress.
        /// </summary>
        public void StopTransitionAndHide()
        {
            // hide
            if (_hideStoryboard != null)
            {
                // Both storyboard fields stay set after their first use, so this branch runs
                // whenever a hide ever happened; TrySetResult leaves an already completed task
                // unchanged.
                _hideStoryboard.Stop();
                _hideStoryboard.Completed -= HideStoryboardOnCompleted;
                _hideTransitionTaskCompletionSource.TrySetResult(false);
            }

            // show
            if (_showStoryboard != null)
            {
                // Stop ends the show animation before its Completed event fires, so the detached
                // handler never runs and the task is resolved here with false.
                _showStoryboard.Stop();
                _showStoryboard.Completed -= ShowStoryboardOnCompleted;
                _showTransitionTaskCompletionSource.TrySetResult(false);
            }

            // Whatever was running, the control ends hidden and out of transition.
            IsInTransition = false;
            HidePanel();
        }
    }
}
