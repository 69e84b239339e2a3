/*
 * Drives eleven filter toggle buttons inside a scroll viewer and keeps them in place when the page
 * rotates. The toggle handler makes the buttons act as a one-of-many group. On an orientation
 * change, UpdateOrientation freezes the scroll viewer, switches visual state and starts the
 * rotation storyboard. When that state's storyboard completes, a one-shot handler builds
 * per-orientation key frames for the button transition and scrolls back to the remembered position
 * along the new axis. The remembered position lives in _offset and _invertedOffset, which
 * LayoutUpdated keeps current except during a rotation, when that handler is detached until the
 * restoring scroll is done.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Microsoft.Phone.Controls;

using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.ViewModel;

namespace Nokia.CreativeStudio.Components.Controls
{
    public partial class FilterToolsControl : RotatingControlBase
    {
        /// <summary>
        /// Full scroll range used to mirror a position between the two landscape directions: an
        /// offset x on one side is stored as 792 - x on the other.
        /// </summary>
        private const double ScrollViewerMaxOffset = 792.0;
        private const double InverseNinetyDegreesRotation = -90.0;
        private const double NinetyDegreesRotation = 90.0;

        /// <summary>
        /// Always kept equal to ScrollViewerMaxOffset minus _offset by StoreOffset, so either value
        /// can be used as the position measured from the opposite end.
        /// </summary>
        private double _invertedOffset;
        private double _offset;

        /// <summary>
        /// Rotation the button key frame animation snaps to. It is chosen in UpdateOrientation and
        /// read later by CreateTransitionAnimation. It keeps its old value when portrait follows
        /// portrait.
        /// </summary>
        private double _buttonTransitionTargetAngle;

        private Storyboard _storyboardTransitionAnimation;
        private DoubleAnimationUsingKeyFrames _btnTranslateYAnimation;
        private DoubleAnimationUsingKeyFrames _btnTranslateXAnimation;
        private DoubleAnimationUsingKeyFrames _btnOrientationKeyFrameAnimation;

        private readonly ExponentialEase _transitionAnimationEasingFunction = new ExponentialEase { EasingMode = EasingMode.EaseInOut };
        /// <summary>
        /// Assigned once in the constructor (250 ms). GetTransitionKeyTimeOne replaces it with zero
        /// while the control is not visible.
        /// </summary>
        private readonly TimeSpan _transitionKeyTimeOne;

        public FilterToolsControl()
        {
            InitializeComponent();

            // At this point the property has not been assigned by this class, so the Loaded
            // handler repeats the assignment if DataContext is still null.
            DataContext = FiltersViewModel;

            SetRotationElementsAndContainers();

            Loaded += OnFilterToolsControlLoaded;

            _transitionKeyTimeOne = TimeSpan.FromMilliseconds(250.0);

            StoryboardShowPortrait = StoryboardShowFilterToolsOnPortrait;
            StoryboardShowLandscapeLeft = StoryboardShowFilterToolsOnLandscapeLeft;
            StoryboardShowLandscapeRight = StoryboardShowFilterToolsOnLandscapeRight;
            StoryboardHidePortrait = StoryboardHideFilterToolsOnPortrait;
            StoryboardHideLandscapeLeft = StoryboardHideFilterToolsOnLandscapeLeft;
            StoryboardHideLandscapeRight = StoryboardHideFilterToolsOnLandscapeRight;

            // The portrait hide storyboard is started straight away, whatever the device
            // orientation is.
            StoryboardHideFilterToolsOnPortrait.Begin();

            // Records the scroll position on every layout pass. UpdateOrientation detaches this so
            // the position saved before a rotation is not overwritten while the layout is
            // changing.
            ScrollViewer.LayoutUpdated += ScrollViewerOnLayoutUpdatedStoreOffset;

            UiControlId = ToolGroupId.Filters;
        }

        public FiltersViewModel FiltersViewModel { get; set;}

        private void OnFilterToolsControlLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Covers FiltersViewModel being set after construction. A DataContext that is already
            // non-null is left as it is.
            if (DataContext == null)
            {
                DataContext = FiltersViewModel;
            }

            // Seeds _offset and _invertedOffset before any layout pass has fired the stored
            // handler.
            StoreOffset();
        }

        /// <summary>
        /// Acts as a radio group: every button whose Tag text differs from the checked button's Tag
        /// is unchecked. A button sharing the same Tag text stays checked. A sender that is not an
        /// IconToggleButton with a string Tag changes nothing.
        /// </summary>
        private void ToggleBtn_OnChecked(object sender, RoutedEventArgs e)
        {
            IconToggleButton btn = sender as IconToggleButton;
            if (btn != null && btn.Tag != null && btn.Tag is string)
            {
                var name = btn.Tag.ToString();

                if (name != OriginalBtn.Tag.ToString())
                {
                    OriginalBtn.IsChecked = false;
                }

                if (name != VividBtn.Tag.ToString())
                {
                    VividBtn.IsChecked = false;
                }

                if (name != RetroToneBtn.Tag.ToString())
                {
                    RetroToneBtn.IsChecked = false;
                }

                if (name != SunsetBtn.Tag.ToString())
                {
                    SunsetBtn.IsChecked = false;
                }

                if (name != IndoorBtn.Tag.ToString())
                {
                    IndoorBtn.IsChecked = false;
                }

                if (name != BlackAndWhiteBtn.Tag.ToString())
                {
                    BlackAndWhiteBtn.IsChecked = false;
                }

                if (name != WarmCaressBtn.Tag.ToString())
                {
                    WarmCaressBtn.IsChecked = false;
                }

                if (name != RetroCoolBtn.Tag.ToString())
                {
                    RetroCoolBtn.IsChecked = false;
                }

                if (name != BlackWhiteStrongBtn.Tag.ToString())
                {
                    BlackWhiteStrongBtn.IsChecked = false;
                }

                if (name != BlackWhiteAntiqueBtn.Tag.ToString())
                {
                    BlackWhiteAntiqueBtn.IsChecked = false;
                }

                if (name != NightlifeBtn.Tag.ToString())
                {
                    NightlifeBtn.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Disables scrolling input and saves the current scroll state. It then picks the rotation
        /// angles from the new and the previous orientation. For example, LandscapeLeft then
        /// Portrait gives the wrap rotation +90 and the buttons -90. The opposite order gives the
        /// wrap -90 and the buttons +90. Hit testing is turned back on when this call returns, not
        /// when the animations end.
        /// </summary>
        protected override void UpdateOrientation(PageOrientation pageOrientation)
        {
            SetScrollViewerInteractionMode(false);

            FiltersViewModel.AppPageOrientation = pageOrientation;

            // Stops running animations so that a quick second rotation starts from a settled
            // state.
            _storyboardTransitionAnimation.Stop();
            StoryboardOrientation.Pause();

            // Stops layout passes during the rotation from storing offsets measured on the old
            // axis.
            ScrollViewer.LayoutUpdated -= ScrollViewerOnLayoutUpdatedStoreOffset;
            // Runs while CurrentOrientation still holds the orientation being left.
            StopScrollViewerTransition();

            double targetRotationAngle = 0.0;

            switch (pageOrientation)
            {
                case PageOrientation.LandscapeLeft:
                case PageOrientation.Landscape:
                    // Each Completed handler removes itself when it runs, so it fires once per
                    // rotation.
                    LandscapeLeft.Storyboard.Completed += LandscapeLeftStoryboardCompleted;
                    VisualStateManager.GoToState(this, LandscapeLeft.Name, true);
                    _buttonTransitionTargetAngle = NinetyDegreesRotation;
                    targetRotationAngle = InverseNinetyDegreesRotation;
                    break;
                case PageOrientation.LandscapeRight:
                    LandscapeRight.Storyboard.Completed += LandscapeRightStoryboardCompleted;
                    VisualStateManager.GoToState(this, LandscapeRight.Name, true);
                    _buttonTransitionTargetAngle = InverseNinetyDegreesRotation;
                    targetRotationAngle = NinetyDegreesRotation;
                    break;
                default:
                    Portrait.Storyboard.Completed += PortraitStoryboardCompleted;
                    VisualStateManager.GoToState(this, Portrait.Name, true);
                    // Portrait coming from portrait matches neither test. targetRotationAngle then
                    // stays 0 and the button angle keeps its previous value.
                    if (CurrentOrientation == PageOrientation.LandscapeLeft ||
                        CurrentOrientation == PageOrientation.Landscape)
                    {
                        _buttonTransitionTargetAngle = InverseNinetyDegreesRotation;
                        targetRotationAngle = NinetyDegreesRotation;
                    }
                    else if (CurrentOrientation == PageOrientation.LandscapeRight)
                    {
                        _buttonTransitionTargetAngle = NinetyDegreesRotation;
                        targetRotationAngle = InverseNinetyDegreesRotation;
                    }
                    break;
            }

            // Assigned only after the switch, because the portrait branch needs the previous
            // orientation.
            CurrentOrientation = pageOrientation;
            BtnWrapElementOrientationAnimation.To = targetRotationAngle;

            _btnTranslateXAnimation.Duration = GetTransitionDuration();
            _btnOrientationKeyFrameAnimation.Duration = GetTransitionDuration();
            _btnTranslateYAnimation.Duration = GetTransitionDuration();

            StoryboardOrientation.Begin();

            SetScrollViewerInteractionMode(true);
        }

        private void SetScrollViewerInteractionMode(bool isHitTestVisible)
        {
            ScrollViewer.IsHitTestVisible = isHitTestVisible;
        }

        /// <summary>
        /// Scrolls to a stored offset on the axis of the orientation being left. LandscapeLeft and
        /// Landscape use _offset vertically, LandscapeRight uses _invertedOffset vertically, and
        /// every other value uses _offset horizontally.
        /// </summary>
        private void StopScrollViewerTransition()
        {
            switch (CurrentOrientation)
            {
                case PageOrientation.LandscapeLeft:
                case PageOrientation.Landscape:
                    ScrollViewer.ScrollToVerticalOffset(_offset);
                    break;
                case PageOrientation.LandscapeRight:
                    ScrollViewer.ScrollToVerticalOffset(_invertedOffset);
                    break;
                default:
                    ScrollViewer.ScrollToHorizontalOffset(_offset);
                    break;
            }
        }

        /// <summary>
        /// Runs once after the portrait visual state finishes. It builds and starts the button
        /// transition, then restores the horizontal scroll position.
        /// </summary>
        private void PortraitStoryboardCompleted(object sender, EventArgs e)
        {
            Portrait.Storyboard.Completed -= PortraitStoryboardCompleted;
            CreateTransitionAnimation();
            _storyboardTransitionAnimation.Begin();
            ScrollToHorizontalPosition();
        }

        /// <summary>
        /// Same sequence for LandscapeRight, restoring a vertical position.
        /// </summary>
        private void LandscapeRightStoryboardCompleted(object sender, EventArgs e)
        {
            LandscapeRight.Storyboard.Completed -= LandscapeRightStoryboardCompleted;
            CreateTransitionAnimation();
            _storyboardTransitionAnimation.Begin();
            ScrollToVerticalPosition();
        }

        private void LandscapeLeftStoryboardCompleted(object sender, EventArgs e)
        {
            LandscapeLeft.Storyboard.Completed -= LandscapeLeftStoryboardCompleted;
            CreateTransitionAnimation();
            _storyboardTransitionAnimation.Begin();
            ScrollToVerticalPosition();
        }

        /// <summary>
        /// One-shot retry for a horizontal scroll that had not taken effect yet. It tries only
        /// once, then resumes storing offsets whether or not the position was reached.
        /// </summary>
        private void ScrollViewerOnLayoutUpdatedScrollToHorizontalPosition(object sender, EventArgs e)
        {
            ScrollViewer.LayoutUpdated -= ScrollViewerOnLayoutUpdatedScrollToHorizontalPosition;
            ScrollViewer.ScrollToHorizontalOffset(_offset);
            ScrollViewer.LayoutUpdated += ScrollViewerOnLayoutUpdatedStoreOffset;
        }

        /// <summary>
        /// Detaches itself, but ScrollToVerticalPosition attaches it again while the offset is not
        /// reached. The retry therefore repeats on each layout pass until the vertical offset
        /// matches.
        /// </summary>
        private void ScrollViewerOnLayoutUpdatedScrollToVerticalPosition(object sender, EventArgs eventArgs)
        {
            ScrollViewer.LayoutUpdated -= ScrollViewerOnLayoutUpdatedScrollToVerticalPosition;
            ScrollToVerticalPosition();
        }

        /// <summary>
        /// Replaces both storyboards and the two transforms. Keyframe animations built before this
        /// point no longer apply to these new objects.
        /// </summary>
        protected override void CreateOrientationAnimation()
        {
            StoryboardOrientation = new Storyboard();
            _storyboardTransitionAnimation = new Storyboard();

            // One RotateTransform and one CompositeTransform instance are passed for all the
            // rotation elements and containers.
            var rotateTransform = new RotateTransform { Angle = 0 };
            var compositeTransform = new CompositeTransform();

            SetTransformsToElements(RotationElements, RotationContainers, rotateTransform, compositeTransform);

            // This animation animates buttons container, which has the rotation compositeTransforms set
            BtnWrapElementOrientationAnimation = new DoubleAnimation();
            Storyboard.SetTarget(BtnWrapElementOrientationAnimation, compositeTransform);
            Storyboard.SetTargetProperty(BtnWrapElementOrientationAnimation, new PropertyPath(CompositeTransform.RotationProperty));
            // Zero duration, so the wrap rotation jumps to its target when StoryboardOrientation
            // begins.
            BtnWrapElementOrientationAnimation.Duration = TimeSpan.FromSeconds(0.0);
            StoryboardOrientation.Children.Add(BtnWrapElementOrientationAnimation);

            // Button-level orientation animation used to keep up-right orientation for the captions
            _btnOrientationKeyFrameAnimation = new DoubleAnimationUsingKeyFrames();
            Storyboard.SetTarget(_btnOrientationKeyFrameAnimation, rotateTransform);
            Storyboard.SetTargetProperty(_btnOrientationKeyFrameAnimation, new PropertyPath(RotateTransform.AngleProperty));
            // The three keyframe animations live in _storyboardTransitionAnimation, which a
            // state-completed handler starts after the visual state change.
            _storyboardTransitionAnimation.Children.Add(_btnOrientationKeyFrameAnimation);

            _btnTranslateYAnimation = new DoubleAnimationUsingKeyFrames();
            Storyboard.SetTarget(_btnTranslateYAnimation, compositeTransform);
            Storyboard.SetTargetProperty(_btnTranslateYAnimation, new PropertyPath(CompositeTransform.TranslateYProperty));
            _storyboardTransitionAnimation.Children.Add(_btnTranslateYAnimation);

            _btnTranslateXAnimation = new DoubleAnimationUsingKeyFrames();
            Storyboard.SetTarget(_btnTranslateXAnimation, compositeTransform);
            Storyboard.SetTargetProperty(_btnTranslateXAnimation, new PropertyPath(CompositeTransform.TranslateXProperty));
            _storyboardTransitionAnimation.Children.Add(_btnTranslateXAnimation);
        }

        private void ScrollViewerOnLayoutUpdatedStoreOffset(object sender, EventArgs eventArgs)
        {
            StoreOffset();
        }

        /// <summary>
        /// Stores the position in a frame shared by all orientations. Portrait horizontal 200 gives
        /// _offset 200 and _invertedOffset 592. Landscape left vertical 592 gives the same pair,
        /// because that axis runs the other way. Landscape right vertical 200 also gives 200 and
        /// 592.
        /// </summary>
        private void StoreOffset()
        {
            switch (CurrentOrientation)
            {
                case PageOrientation.LandscapeLeft:
                case PageOrientation.Landscape:
                    _invertedOffset = ScrollViewer.VerticalOffset;
                    _offset = ScrollViewerMaxOffset - _invertedOffset;
                    break;
                case PageOrientation.LandscapeRight:
                    _offset = ScrollViewer.VerticalOffset;
                    _invertedOffset = ScrollViewerMaxOffset - _offset;
                    break;
                default:
                    _offset = ScrollViewer.HorizontalOffset;
                    _invertedOffset = ScrollViewerMaxOffset - _offset;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the transition from scratch on each rotation. A discrete frame makes the button
        /// rotation snap to _buttonTransitionTargetAngle at the key time instead of sweeping.
        /// </summary>
        private void CreateTransitionAnimation()
        {
            ClearTransitionAnimationKeyFrames();

            var keyFrame = new DiscreteDoubleKeyFrame();
            keyFrame.KeyTime = KeyTime.FromTimeSpan(GetTransitionKeyTimeOne());
            keyFrame.Value = _buttonTransitionTargetAngle;

            _btnOrientationKeyFrameAnimation.KeyFrames.Add(keyFrame);

            switch (CurrentOrientation)
            {
                case PageOrientation.LandscapeLeft:
                case PageOrientation.Landscape:
                    CreateLandscapeLeftTransitionAnimation();
                    break;
                case PageOrientation.LandscapeRight:
                    CreateLandscapeRightTransitionAnimation();
                    break;
                default:
                    CreatePortraitTransitionAnimation();
                    break;
            }
        }

        /// <summary>
        /// The Y position snaps to 0. X has two eased frames at the same key time, first toward 120
        /// and then 0, listed in that order.
        /// </summary>
        private void CreateLandscapeLeftTransitionAnimation()
        {
            var btnTranslateYKeyFrame = new DiscreteDoubleKeyFrame();
            btnTranslateYKeyFrame.KeyTime = KeyTime.FromTimeSpan(GetTransitionKeyTimeOne());
            btnTranslateYKeyFrame.Value = 0.0;
            _btnTranslateYAnimation.KeyFrames.Add(btnTranslateYKeyFrame);

            var btnTranslateXKeyFrame = new EasingDoubleKeyFrame
            {
                EasingFunction = _transitionAnimationEasingFunction
            };
            btnTranslateXKeyFrame.KeyTime = KeyTime.FromTimeSpan(GetTransitionKeyTimeOne());
            btnTranslateXKeyFrame.Value = 120.0;
            _btnTranslateXAnimation.KeyFrames.Add(btnTranslateXKeyFrame);

            var btnTranslateXKeyFrame1 = new EasingDoubleKeyFrame
            {
                EasingFunction = _transitionAnimationEasingFunction
            };
            btnTranslateXKeyFrame1.KeyTime = KeyTime.FromTimeSpan(GetTransitionKeyTimeOne());
            btnTranslateXKeyFrame1.Value = 0.0;
            _btnTranslateXAnimation.KeyFrames.Add(btnTranslateXKeyFrame1);
        }

        /// <summary>
        /// Mirror of the LandscapeLeft transition with X going toward -120.
        /// </summary>
        private void CreateLandscapeRightTransitionAnimation()
        {
            var btnTranslateYKeyFrame = new DiscreteDoubleKeyFrame();
            btnTranslateYKeyFrame.KeyTime = KeyTime.FromTimeSpan(GetTransitionKeyTimeOne());
            btnTranslateYKeyFrame.Value = 0.0;
            _btnTranslateYAnimation.KeyFrames.Add(btnTranslateYKeyFrame);

            var btnTranslateXKeyFrame = new EasingDoubleKeyFrame
            {
                EasingFunction = _transitionAnimationEasingFunction
            };
            btnTranslateXKeyFrame.KeyTime = KeyTime.FromTimeSpan(GetTransitionKeyTimeOne());
            btnTranslateXKeyFrame.Value = -120.0;
            _btnTranslateXAnimation.KeyFrames.Add(btnTranslateXKeyFrame);

            var btnTranslateXKeyFrame1 = new EasingDoubleKeyFrame
            {
                EasingFunction = _transitionAnimationEasingFunction
            };
            btnTranslateXKeyFrame1.KeyTime = KeyTime.FromTimeSpan(GetTransitionKeyTimeOne());
            btnTranslateXKeyFrame1.Value = 0.0;
            _btnTranslateXAnimation.KeyFrames.Add(btnTranslateXKeyFrame1);
        }

        /// <summary>
        /// Portrait swaps the axes: X snaps to 0, while Y has the paired eased frames toward 120
        /// and then 0.
        /// </summary>
        private void CreatePortraitTransitionAnimation()
        {
            var btnTranslateXKeyFrame = new DiscreteDoubleKeyFrame();
            btnTranslateXKeyFrame.KeyTime = KeyTime.FromTimeSpan(GetTransitionKeyTimeOne());
            btnTranslateXKeyFrame.Value = 0.0;
            _btnTranslateXAnimation.KeyFrames.Add(btnTranslateXKeyFrame);

            var btnTranslateYKeyFrame = new EasingDoubleKeyFrame
            {
                EasingFunction = _transitionAnimationEasingFunction
            };
            btnTranslateYKeyFrame.KeyTime = KeyTime.FromTimeSpan(GetTransitionKeyTimeOne());
            btnTranslateYKeyFrame.Value = 120.0;
            _btnTranslateYAnimation.KeyFrames.Add(btnTranslateYKeyFrame);

            var btnTranslateYKeyFrame1 = new EasingDoubleKeyFrame
            {
                EasingFunction = _transitionAnimationEasingFunction
            };
            btnTranslateYKeyFrame1.KeyTime = KeyTime.FromTimeSpan(GetTransitionKeyTimeOne());
            btnTranslateYKeyFrame1.Value = 0.0;
            _btnTranslateYAnimation.KeyFrames.Add(btnTranslateYKeyFrame1);
        }

        /// <summary>
        /// A control that is not visible gets zero-length key times, so its buttons jump to their
        /// final pose with no visible transition.
        /// </summary>
        private TimeSpan GetTransitionKeyTimeOne()
        {
            if (IsVisible)
            {
                return _transitionKeyTimeOne;
            }

            return TimeSpan.FromSeconds(0.0);
        }

        private void ClearTransitionAnimationKeyFrames()
        {
            // Stopped before clearing so the old frames are not left driving the transforms.
            // Clearing also stops frames from piling up across rotations.
            _storyboardTransitionAnimation.Stop();
            _btnOrientationKeyFrameAnimation.KeyFrames.Clear();
            _btnTranslateXAnimation.KeyFrames.Clear();
            _btnTranslateYAnimation.KeyFrames.Clear();
        }

        /// <summary>
        /// ScrollToHorizontalOffset may not apply until the next layout. If the offset read back
        /// still differs, one retry is queued. Otherwise offset storing resumes immediately.
        /// </summary>
        private void ScrollToHorizontalPosition()
        {
            ScrollViewer.ScrollToHorizontalOffset(_offset);
            if (ScrollViewer.HorizontalOffset != _offset)
            {
                ScrollViewer.LayoutUpdated += ScrollViewerOnLayoutUpdatedScrollToHorizontalPosition;
            }
            else
            {
                ScrollViewer.LayoutUpdated += ScrollViewerOnLayoutUpdatedStoreOffset;
            }
        }

        /// <summary>
        /// Only LandscapeLeft uses the mirrored value. LandscapeRight, and Landscape, take _offset,
        /// matching how StoreOffset splits the two sides, except for Landscape.
        /// </summary>
        private void ScrollToVerticalPosition()
        {
            if (CurrentOrientation == PageOrientation.LandscapeLeft)
            {
                ScrollViewer.ScrollToVerticalOffset(_invertedOffset);
                if (ScrollViewer.VerticalOffset != _invertedOffset)
                {
                    ScrollViewer.LayoutUpdated += ScrollViewerOnLayoutUpdatedScrollToVerticalPosition;
                }
                else
                {
                    ScrollViewer.LayoutUpdated += ScrollViewerOnLayoutUpdatedStoreOffset;
                }
            }
            else
            {
                ScrollViewer.ScrollToVerticalOffset(_offset);
                if (ScrollViewer.VerticalOffset != _offset)
                {
                    ScrollViewer.LayoutUpdated += ScrollViewerOnLayoutUpdatedScrollToVerticalPosition;
                }
                else
                {
                    ScrollViewer.LayoutUpdated += ScrollViewerOnLayoutUpdatedStoreOffset;
                }
            }
        }

        /// <summary>
        /// Builds two lists in the same order, so each button sits at the same index as its
        /// orientation wrap. Adding a filter button means extending both lists and the toggle
        /// handler.
        /// </summary>
        private void SetRotationElementsAndContainers()
        {
            var rotationElements = new List<UIElement>();
            rotationElements.Add(OriginalBtn);
            rotationElements.Add(VividBtn);
            rotationElements.Add(RetroToneBtn);
            rotationElements.Add(SunsetBtn);
            rotationElements.Add(IndoorBtn);
            rotationElements.Add(BlackAndWhiteBtn);
            rotationElements.Add(WarmCaressBtn);
            rotationElements.Add(RetroCoolBtn);
            rotationElements.Add(BlackWhiteStrongBtn);
            rotationElements.Add(BlackWhiteAntiqueBtn);
            rotationElements.Add(NightlifeBtn);
            RotationElements = rotationElements;

            var rotationContainers = new List<UIElement>();
            rotationContainers.Add(OriginalBtnOrientationWrap);
            rotationContainers.Add(VividBtnOrientationWrap);
            rotationContainers.Add(RetroToneBtnOrientationWrap);
            rotationContainers.Add(SunsetBtnOrientationWrap);
            rotationContainers.Add(IndoorBtnOrientationWrap);
            rotationContainers.Add(BlackAndWhiteBtnOrientationWrap);
            rotationContainers.Add(WarmCaressBtnOrientationWrap);
            rotationContainers.Add(RetroCoolBtnOrientationWrap);
            rotationContainers.Add(BlackWhiteStrongBtnOrientationWrap);
            rotationContainers.Add(BlackWhiteAntiqueBtnOrientationWrap);
            rotationContainers.Add(NightlifeBtnOrientationWrap);
            RotationContainers = rotationContainers;
        }
    }
}
