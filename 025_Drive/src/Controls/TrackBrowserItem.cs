/*
 * Extends the dashboard item into a card that can be dragged and slid horizontally, moving its
 * whole body through a TranslateTransform and its InfoBlock part by a proportional offset. Touch
 * manipulation is not acted on here: deltas, flicks and completion are re-raised as DragDelta,
 * Flick and DragCompleted, while positioning is done through TranslateX and SlideTo. After each
 * move or finished slide, Adjust picks the DimmedItem or NormalItem state and recomputes the info
 * block offset. Visual states requested before the template is applied are queued and replayed in
 * OnApplyTemplate.
 */
using Drive.Common;
using Drive.Controls.Interfaces;
using Drive.Controls.Toolkit;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Drive.Controls
{
    public class TrackBrowserItem : MyRouteDashboardItem, ITrackBrowserItem
    {
        private const double ANIMATION_DURATION_MS = 200.0;
        /// <summary>
        /// A completed manipulation counts as a flick only if either component of its final linear
        /// velocity exceeds this in magnitude.
        /// </summary>
        private const int FLICK_VELOCITY_THRESHOLD = 100;

        #region Events and Event handlers

        public event EventHandler<EventArgs> StartButtonClick;

        private void OnStartButtonClicked(object sender, RoutedEventArgs e)
        {
            if (StartButtonClick != null)
            {
                StartButtonClick(this, new EventArgs());
            }
        }

        public event EventHandler<DragDeltaGestureEventArgs> DragDelta;

        public event EventHandler<EventArgs> DragCompleted;

        public event EventHandler<FlickGestureEventArgs> Flick;

        public event EventHandler<EventArgs> AnimationCompleted;

        #endregion

        #region CLR Properties

        /// <summary>
        /// Identifies the DistanceUnit dependency property.
        /// </summary>
        public static readonly DependencyProperty DistanceUnitProperty =
            DependencyProperty.Register("DistanceUnit", typeof(string), typeof(TrackBrowserItem), null);

        /// <summary>
        /// Identifies the DistanceValue dependency property.
        /// </summary>
        public static readonly DependencyProperty DistanceValueProperty =
            DependencyProperty.Register("DistanceValue", typeof(string), typeof(TrackBrowserItem), null);

        public string DistanceValue
        {
            get { return (string)GetValue(DistanceValueProperty); }
            set { SetValue(DistanceValueProperty, value); }
        }

        public string DistanceUnit
        {
            get { return (string)GetValue(DistanceUnitProperty); }
            set { SetValue(DistanceUnitProperty, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates an instance of the TrackBrowserItem class.
        /// </summary>
        public TrackBrowserItem() 
        {
            // Assigns events
            this.ManipulationDelta += OnManipulationDelta;
            this.ManipulationCompleted += OnManipulationCompleted;

            // The base constructor has already run, so this replaces its style key and this type's
            // default style is used.
            this.DefaultStyleKey = typeof(TrackBrowserItem);
            visualStates = new List<string>();
            nextItemLeftMargin = AppResources.Get<double>("UI_TrackBrowserItem_NextItemLeftMargin");

            // TranslateX, SlideTo, Adjust and the slide animation all read or write
            // TranslateTransform.X on this transform, so it is in place before any template is
            // applied.
            this.RenderTransform = new TranslateTransform();
            this.RenderTransform.SetValue(TranslateTransform.XProperty, 0.0);

            // The storyboard is built here, but the info block animation gets its target only in
            // SlideTo, since InfoBlock does not exist until the template is applied.
            PrepareAnimations();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Unlike NewTrackButton in the base class, StartButton and InfoBlock are used without
            // null checks, so the template must provide both with these types.
            startButton = this.GetTemplateChild("StartButton") as Button;
            startButton.Click += OnStartButtonClicked;

            infoBlock = this.GetTemplateChild("InfoBlock") as Grid;
            infoBlock.RenderTransform = new TranslateTransform();
            infoBlock.RenderTransform.SetValue(TranslateTransform.XProperty, 0.0);

            // Queued states replay in request order, so the last one requested in each state group
            // is the one left active.
            isTemplateApplied = true;
            foreach (string state in visualStates)
            {
                VisualStateManager.GoToState(this, state, false);
            }

            this.startButton.RenderTransform = new TranslateTransform();
            // Applies dimming and the info block offset for the current X, which TranslateX may
            // have set while Adjust was still returning early.
            Adjust();

            this.visualStates = null;
        }

        public void TranslateX(double x)
        {
            this.RenderTransform.SetValue(TranslateTransform.XProperty, x);

            Adjust();
        }

        public void SlideTo(Point target)
        {
            // Both offsets are read before Stop, because stopping the storyboard removes its
            // animated values and the slide would otherwise restart from the base value rather
            // than the on-screen position.
            double current = (double)this.RenderTransform.GetValue(TranslateTransform.XProperty);
            double currentInner = (double)infoBlock.RenderTransform.GetValue(TranslateTransform.XProperty);

            SlideStoryboard.Stop();

            // Retargeted on each slide because InfoBlock exists only after the template is
            // applied; SlideTo needs the template, as infoBlock is dereferenced above.
            Storyboard.SetTarget(SlideInfoBlockXAnimation, infoBlock);

            SlideXAnimation.From = current;
            SlideXAnimation.To = target.X;

            // In portrait, a target at or beyond the item's width shifts the info block left by
            // the full margin, otherwise back to zero. Example: ActualWidth 400 and target X 400
            // give -nextItemLeftMargin, target X 0 gives 0; landscape always targets 0.
            double innerTarget = target.X >= this.ActualWidth && !this.isLandscape ? -nextItemLeftMargin : 0.0;
            SlideInfoBlockXAnimation.From = currentInner;
            SlideInfoBlockXAnimation.To = innerTarget;

            SlideStoryboard.Begin();
        }

        public void StopTransition()
        {
            // After stopping, the transforms hold their non-animated values, and Adjust re-derives
            // dimming and the info block offset from them.
            SlideStoryboard.Stop();

            // Fix states
            Adjust();
        }

        public void SetVisualState(TrackBrowserItemStates state)
        {
            SetVisualState(state.ToString());
        }

        public void SetOrientation(PageOrientation orientation)
        {
            isLandscape = FwUtils.IsLandscape(orientation);
            // Goes through SetVisualState so a call made before the template loads is queued
            // rather than lost.
            string state = isLandscape ? "Wide" : "Small";

            SetVisualState(state);
        }

        #region Event Handlers

        private void OnAnimationCompleted(object sender, EventArgs e)
        {
            // Runs before AnimationCompleted is raised, so subscribers see the final dim state and
            // info block offset.
            Adjust();

            if (AnimationCompleted != null)
            {
                AnimationCompleted(this, e);
            }
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (DragDelta != null)
            {
                DragDelta(this, new DragDeltaGestureEventArgs(e.DeltaManipulation.Translation));
            }
        }

        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (Flick != null)
            {
                Point vel = e.FinalVelocities.LinearVelocity;

                // Either axis alone can qualify. Example: velocity (-150, 20) raises Flick; (50,
                // -80) does not, since neither magnitude exceeds 100.
                if (Math.Abs(vel.X) > FLICK_VELOCITY_THRESHOLD ||
                    Math.Abs(e.FinalVelocities.LinearVelocity.Y) > FLICK_VELOCITY_THRESHOLD)
                {
                    Flick(this, new FlickGestureEventArgs(e.FinalVelocities.LinearVelocity));
                }
            }

            // Raised after any Flick, whether or not the velocity qualified.
            if (DragCompleted != null)
            {
                DragCompleted(this, new EventArgs());
            }
        }

        #endregion

        public void SetVisualState(string state)
        {
            if (!isTemplateApplied)
            {
                visualStates.Add(state);
                return;
            }

            VisualStateManager.GoToState(this, state, false);
        }

        private void Adjust()
        {
            // Returns before the template exists, because infoBlock is still null then.
            if (!isTemplateApplied)
            {
                return;
            }

            // Dimming compares the offset with half of Width, which TrackBrowser.ResizeItems sets
            // through ITrackBrowserItem. Example: Width 400 dims at offset -250 but not at 150;
            // while Width is unset (NaN) the comparison is false and the item stays NormalItem.
            double offset = (double)this.RenderTransform.GetValue(TranslateTransform.XProperty);

            // Dim or spotlight
            if (Math.Abs(offset) > this.Width / 2)
            {
                VisualStateManager.GoToState(this, "DimmedItem", false);
            }
            else
            {
                VisualStateManager.GoToState(this, "NormalItem", false);
            }

            // Adjust info panel
            double target = GetTextBlockTransformTarget();
            infoBlock.RenderTransform.SetValue(TranslateTransform.XProperty, target);
        }

        /// <summary>
        /// Returns zero in landscape or when the item sits at or left of its resting place;
        /// otherwise the margin scaled by the offset relative to ActualWidth, negated so the block
        /// moves left. Example: margin 40, ActualWidth 400, X 200 give ratio 0.5 and -20.
        /// </summary>
        private double GetTextBlockTransformTarget()
        {
            double result = 0.0;

            if (!isLandscape)
            {
                // Move text block

                // global transformation
                double translationOffsetX = (double)this.RenderTransform.GetValue(TranslateTransform.XProperty);
                double translationOffsetInner = 
                    (double)infoBlock.RenderTransform.GetValue(TranslateTransform.XProperty);
                double ratio = 0.0;

                if (this.ActualWidth > 0 && translationOffsetX > 0)
                {
                    ratio = translationOffsetX / this.ActualWidth;
                    result = nextItemLeftMargin * ratio;
                }
                else if (translationOffsetX > 0)
                {
                    // Reached when ActualWidth is 0, as before the first layout, so a positive
                    // offset uses the full margin instead of dividing by zero.
                    result = nextItemLeftMargin;
                }
            }

            return -result;
        }

        private void PrepareAnimations()
        {
            TimeSpan duration = TimeSpan.FromMilliseconds(ANIMATION_DURATION_MS);
            // One easing instance is shared so the body and the info block move on the same curve
            // over the same 200 ms.
            IEasingFunction easing = new QuarticEase() { EasingMode = EasingMode.EaseInOut };

            // Create storyboard and animations
            SlideStoryboard = new Storyboard();
            SlideXAnimation = new DoubleAnimation();
            SlideInfoBlockXAnimation = new DoubleAnimation();

            // Assign easing functions & duration
            SlideXAnimation.Duration = duration;
            SlideInfoBlockXAnimation.Duration = duration;
            SlideXAnimation.EasingFunction = easing;
            SlideInfoBlockXAnimation.EasingFunction = easing;

            // Register with storyboard
            SlideStoryboard.Children.Add(SlideXAnimation);
            SlideStoryboard.Children.Add(SlideInfoBlockXAnimation);

            Storyboard.SetTarget(SlideStoryboard, this);
            Storyboard.SetTarget(SlideXAnimation, this);
            // Both animations use the same property path; the info block animation differs only by
            // the target SlideTo assigns.
            Storyboard.SetTargetProperty(SlideXAnimation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
            Storyboard.SetTargetProperty(SlideInfoBlockXAnimation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));

            this.SlideStoryboard.Completed += OnAnimationCompleted;
        }


        System.Windows.Media.Transform ITrackBrowserItem.RenderTransform
        {
            get { return this.RenderTransform; }
        }


        double ITrackBrowserItem.ActualWidth
        {
            get { return this.ActualWidth; }
        }


        double ITrackBrowserItem.ActualHeight
        {
            get { return this.ActualHeight; }
        }

        private Button startButton;

        private Grid infoBlock;

        private Storyboard SlideStoryboard;
        private DoubleAnimation SlideXAnimation;
        private DoubleAnimation SlideInfoBlockXAnimation;
        private bool isTemplateApplied = false;
        /// <summary>
        /// Null once OnApplyTemplate has replayed it, after which SetVisualState no longer touches
        /// it.
        /// </summary>
        private List<string> visualStates;
        /// <summary>
        /// Full info block shift used by SlideTo, and scaled by the item's offset in
        /// GetTextBlockTransformTarget.
        /// </summary>
        private double nextItemLeftMargin;

        double ITrackBrowserItem.Width
        {
            get { return this.Width; }
            set { this.Width = value; }
        }


        double ITrackBrowserItem.Height
        {
            get { return this.Height; }
            set { this.Height = value; }
        }


        double ITrackBrowserItem.MinWidth
        {
            get { return this.MinWidth; }
            set { this.MinWidth = value; }
        }


        double ITrackBrowserItem.MinHeight
        {
            get { return this.MinHeight; }
            set { this.MinHeight = value; }
        }


        System.Windows.Thickness ITrackBrowserItem.Margin
        {
            get { return this.Margin; }
            set { this.Margin = value; }
        }

        /// <summary>
        /// Set by SetOrientation; false until then, so the item starts with portrait info block
        /// behaviour.
        /// </summary>
        bool isLandscape;

        void ITrackBrowserItem.SetValue(System.Windows.DependencyProperty property, object value)
        {
            this.SetValue(property, value);
        }
        #endregion
    }
}
