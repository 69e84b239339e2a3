/*
 * Runs a swipeable, six-step help tour in which horizontal touch gestures on TouchGrabber move
 * between fixed-width pages. Raw manipulation events go to a GestureListener, whose callbacks
 * either pan the background images by animating the Offset dependency property, which scrolls
 * ImageScrollViewer, or call Flick. Flick steps one page, jumps ContentScrollViewer to that page's
 * boundary and eases the images after it. AnimateFlick then fades the text and buttons of the page
 * being left and the page being entered. Arriving at the shake page starts the view model's shake
 * test, whose numbered events light three grids and then advance the tour, and leaving that page
 * stops it.
 */
namespace Nokia.Beamer.NextGeneration.Views.Help
{
    using System.Collections.Generic;
    using Microsoft.Phone.Controls;
    using System;
    using System.Windows.Media.Animation;
    using System.Windows;
    using Components.Device;
    using System.Windows.Controls;
    using Components.Touch;
    using ViewModels;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using FlickOrientation = System.Windows.Controls.Orientation;

    public partial class Help : PhoneApplicationPage
    {
        #region Constants

        /// <summary>
        /// Pan is very short so the images track the finger. Snap is used when a drag or flick
        /// settles on a page. Flick is the slower automatic advance from the shake test. Opacity
        /// sets how fast each shake-test grid brightens.
        /// </summary>
        private readonly Duration m_PanDuration = new Duration(TimeSpan.FromSeconds(0.1));
        private readonly Duration m_SnapDuration = new Duration(TimeSpan.FromSeconds(0.75));
        private readonly Duration m_FlickDuration = new Duration(TimeSpan.FromSeconds(1.5));
        private readonly Duration m_OpacityDuration = new Duration(TimeSpan.FromMilliseconds(500));

        private enum Direction
        {
            Forwards,
            Backwards
        }

        /// <summary>
        /// Members map in order to page indexes 0 to 5; Flick casts ShakeToShowPage to int (3) and
        /// compares it with m_SelectedIndex and m_PreviousIndex.
        /// </summary>
        private enum Page
        {
            WelcomePage,
            ShareNearbyPage,
            ShareRemotelyPage,
            ShakeToShowPage,
            AutoUpdatePage,
            StopSharingPage
        }

        private enum AnimateMode
        {
            FadeIn,
            FadeOut
        }

        #endregion Constants

        #region Properties

        /// <summary>
        /// Gives the Storyboard an animatable double. ScrollViewer.HorizontalOffset is read-only,
        /// so each new value, animated or set, is pushed to ImageScrollViewer in OnOffsetChanged.
        /// The default of 0.0 matches the first page.
        /// </summary>
        private static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(double), typeof(Help), new PropertyMetadata(0.0, OnOffsetChanged));
        private double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        #endregion Properties

        #region Constructor & Initialization

        /// <summary>
        /// Order matters here. InitializePageBoundaries reads Image1's width, so it runs after
        /// InitializePageWidths. DataContext must already be a HelpViewModel after
        /// InitializeComponent, or the shake-event subscription fails on null.
        /// </summary>
        public Help()
        {
            InitializeComponent();
            App.SetFlowDirection(this);

            CreateOffsetStoryboard();
            InitializePageWidths();
            InitializePageBoundaries();
            InitializeBackgroundImages();

            m_IsFlicked = false;

            m_viewModel = DataContext as HelpViewModel;
            m_viewModel.OnShakeTestEvent += new ShakeTestEventHandler(OnShakeTestEvent);

            m_gestureListener = new Components.Touch.GestureListener();
            m_gestureListener.OnDragStarted += OnDragStarted;
            m_gestureListener.OnDragDelta += OnDragDelta;
            m_gestureListener.OnDragCompleted += OnDragCompleted;
            m_gestureListener.OnFlick += OnFlick;
            m_gestureListener.OnGestureCompleted += OnGestureCompleted;
        }

        /// <summary>
        /// Picks one page width from the screen aspect ratio (780 for 15:9, otherwise 833) and
        /// applies it to matching columns of both grids, so images and text pages line up. The loop
        /// stops one short of the last Images column, and Image5 and Page5 are set separately to
        /// the width plus 20. Pages is indexed with the Images count, so it needs at least as many
        /// columns.
        /// </summary>
        private void InitializePageWidths()
        {
            double ImageWidth = 0.0;

            if (Screen.AspectRatio == Screen.AspectRatioEnum.AR_15_9)
            {
                ImageWidth = 780.0;
            }
            else
            {
                ImageWidth = 833.0;
            }

            for (int i = 0; i < Images.ColumnDefinitions.Count - 1; i++)
            {
                Images.ColumnDefinitions[i].Width = new GridLength(ImageWidth);
                Pages.ColumnDefinitions[i].Width = new GridLength(ImageWidth);
            }

            Image5.Width = new GridLength(ImageWidth + 20);
            Page5.Width = new GridLength(ImageWidth + 20);
        }

        /// <summary>
        /// Builds one entry per Images column at multiples of Image1's width, stored as negatives;
        /// callers take Math.Abs to get scroll offsets. With a width of 780 the list is 0, -780,
        /// -1560 and so on, and its Count also bounds the last page Flick can reach.
        /// </summary>
        private void InitializePageBoundaries()
        {
            m_Boundaries = new List<double>();
            for (int i = 0; i < Images.ColumnDefinitions.Count; i++)
            {
                m_Boundaries.Add(-(Image1.Width.Value * i));
            }
        }

        private void InitializeBackgroundImages()
        {
            if (FlowDirection == System.Windows.FlowDirection.RightToLeft)
            {
                // The nearby and stop-sharing images each get their own mirroring transform. Their
                // RenderTransformOrigin of 0.5,0.5 keeps them flipping in place. In right-to-left
                // layouts the remote image is hidden rather than mirrored.
                var nearbyTransform = new ScaleTransform() { ScaleX = -1 };
                ShareNearbyImage.RenderTransform = nearbyTransform;
                StopSharingImage.RenderTransform = new ScaleTransform() { ScaleX = -1 };

                ShareRemotelyImage.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        #endregion Constructor & Initialization

        #region Navigation Handling

        /// <summary>
        /// m_PreviousIndex starts at -1, so on the first visit AnimateFlick sees a change against
        /// index 0 and fades in the welcome text and link. On later visits it replays the entry
        /// fades of the current m_SelectedIndex only if that differs from m_PreviousIndex.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);           
            AnimateFlick(Direction.Forwards, (int)Page.WelcomePage);
        }

        #endregion Navigation Handling

        #region Animation Handling

        /// <summary>
        /// The storyboard and its single animation are built once and reused by every AnimateOffset
        /// call, which only swaps the duration and endpoints. The animation targets this page's
        /// Offset property.
        /// </summary>
        private void CreateOffsetStoryboard()
        {
            m_OffsetAnimation = new DoubleAnimation();
            Storyboard.SetTarget(m_OffsetAnimation, this);
            Storyboard.SetTargetProperty(m_OffsetAnimation, new PropertyPath("Offset"));

            m_OffsetStoryboard = new Storyboard();
            m_OffsetStoryboard.Children.Add(m_OffsetAnimation);
        }

        #endregion Animation Handling

        #region Pan & Flick Handling

        /// <summary>
        /// The three manipulation handlers only forward to m_gestureListener, which turns them into
        /// the drag, flick and completion callbacks wired up in the constructor.
        /// </summary>
        private void TouchGrabber_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            m_gestureListener.ManipulationStarted(sender, e);
        }

        private void TouchGrabber_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            m_gestureListener.ManipulationDelta(sender, e);
        }

        private void TouchGrabber_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            m_gestureListener.ManipulationCompleted(sender, e);
        }

        private void OnDragStarted(object sender, ManipulationDeltaEventArgs e)
        {
            m_IsGestureOnTarget = (e.ManipulationContainer == TouchGrabber) &&
                (new Rect(0, 0, TouchGrabber.ActualWidth, TouchGrabber.ActualHeight).Contains(e.ManipulationOrigin));

            // A new gesture starts unflicked, so OnDragCompleted snaps to a page unless OnFlick
            // has already moved the page in this gesture.
            m_IsFlicked = false;

            m_DragStarted = true;
        }

        private void OnDragDelta(object sender, ManipulationDeltaEventArgs args)
        {
            double deltaX = args.DeltaManipulation.Translation.X;
            // A leftward finger move (negative X) means the next page. Only the sign of the last
            // delta is kept, so the snap direction follows the final movement, not the total drag.
            m_CurrentDirection = (deltaX < 0) ? Direction.Forwards : Direction.Backwards;

            // Subtracting deltaX scrolls the images with the finger: from an Offset of 780, a
            // delta of -30 animates to 810 over the 0.1 s pan duration. ContentScrollViewer is not
            // moved here; it jumps only in Flick.
            AnimateOffset(m_PanDuration, Offset - deltaX);
        }

        private void OnDragCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Any drag that OnFlick has not already handled steps a full page in
            // m_CurrentDirection, however short the drag was. Flick clamps the step at the first
            // and last pages.
            if (!m_IsFlicked)
            {
                Flick(m_CurrentDirection, ContentScrollViewer.HorizontalOffset, m_SnapDuration);
            }
            m_IsFlicked = false;

            m_DragStarted = false;
        }

        private void OnFlick(object sender, Components.Touch.FlickGestureEventArgs args)
        {
            // Only horizontal flicks count, and only when the content is past offset 0. On the
            // first page the flick is ignored and the drag-completion snap moves instead. Negative
            // velocity is a leftward flick, meaning forwards. Setting m_IsFlicked keeps
            // OnDragCompleted from stepping a second page.
            if (args.Orientation == FlickOrientation.Horizontal)
            {
                double position = ContentScrollViewer.HorizontalOffset;
                if (position > 0)
                {
                    if (args.HorizontalVelocity < 0)
                    {
                        Flick(Direction.Forwards, position, m_SnapDuration);
                    }
                    else
                    {
                        Flick(Direction.Backwards, position, m_SnapDuration);
                    }
                    m_IsFlicked = true;
                }
            }
        }

        private void OnGestureCompleted(object sender, ManipulationCompletedEventArgs args)
        {
            // OnDragCompleted clears m_DragStarted, so once that handler has run this one does not
            // step again. This one snaps only a drag whose completion reaches it first.
            if (m_DragStarted)
            {
                Flick(m_CurrentDirection, ContentScrollViewer.HorizontalOffset, m_SnapDuration);
            }
            m_IsFlicked = false;
            m_DragStarted = false;
        }

        /// <summary>
        /// Steps m_SelectedIndex by one, clamped to 0 and m_Boundaries.Count - 1, so a flick at
        /// either end leaves the index unchanged and AnimateFlick then does nothing.
        /// m_PreviousIndex is recorded first because the shake-test check and AnimateFlick compare
        /// the two.
        /// </summary>
        private void Flick(Direction direction, double position, Duration duration)
        {
            m_PreviousIndex = m_SelectedIndex; 

            switch (direction)
            {
                case Direction.Backwards:                   
                        if (m_SelectedIndex > 0)
                        {
                            m_SelectedIndex--;
                        }
                                   
                    break;
                case Direction.Forwards:
                    if (m_SelectedIndex < (m_Boundaries.Count-1))
                    {
                        m_SelectedIndex++;
                    }                 
                    break;
                default:
                    break;
            }

            // Stop Shaketesting, if active
            if (m_PreviousIndex == (int)Page.ShakeToShowPage)
            {
                StopTimer();
                (DataContext as HelpViewModel).StopShakeTestCommand.Execute(null);
            }
            // Start ShakeTesting if this page is activated
            else if (m_SelectedIndex == (int)Page.ShakeToShowPage)
            {
                (DataContext as HelpViewModel).StartShakeTestCommand.Execute(null);
            }

            // The text content jumps straight to the page boundary, while the images ease there
            // over duration from wherever the drag left them. For example, index 2 at width 780
            // gives an offset of 1560 for both.
            ContentScrollViewer.ScrollToHorizontalOffset(Math.Abs(m_Boundaries[m_SelectedIndex]));
            AnimateOffset(duration, Math.Abs(m_Boundaries[m_SelectedIndex]));

            AnimateFlick(direction, m_SelectedIndex);
        }

        private static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // In this static property callback, d is the Help whose Offset changed, and the new
            // value is applied directly as the image scroll position.
            var o = d as Help;
            o.ImageScrollViewer.ScrollToHorizontalOffset((double)e.NewValue);
        }

        /// <summary>
        /// Pausing before reassigning halts the running pan or snap. From is taken from the current
        /// Offset, so a new animation continues from the in-flight position instead of jumping.
        /// Begin followed by a seek to zero restarts the reused storyboard from its start with the
        /// new values. The steep ease-out does most of the move early.
        /// </summary>
        private void AnimateOffset(Duration duration, double to)
        {
            m_OffsetStoryboard.Pause();

            m_OffsetAnimation.Duration = duration;
            m_OffsetAnimation.EasingFunction = new ExponentialEase() { EasingMode = EasingMode.EaseOut, Exponent = 6 };
            m_OffsetAnimation.From = Offset;
            m_OffsetAnimation.To = to;

            m_OffsetStoryboard.Begin();
            m_OffsetStoryboard.SeekAlignedToLastTick(TimeSpan.Zero);
        }

        /// <summary>
        /// Setting m_IsFlicked here also marks moves from the shake test as flicked, until the next
        /// drag start or completion clears it. Each case fades in the page now selected and,
        /// depending on direction, fades out the neighbour it came from, since Flick moves one page
        /// at a time.
        /// </summary>
        private void AnimateFlick(Direction direction, int index)
        {
            m_IsFlicked = true;

            if (m_PreviousIndex != m_SelectedIndex)
            {
                switch (m_SelectedIndex)
                {                    
                    case 0: // Welcome/Intro page

                        if (direction.Equals(Direction.Backwards))
                        {
                            AnimateOpacity(AnimateMode.FadeOut, ShareNearbyPageInfoText);
                        }             
                        AnimateHyperlinkButton(AnimateMode.FadeIn);                       
                        AnimateOpacity(AnimateMode.FadeIn, WelcomePageText);
                        break;

                    case 1: // Send nearby

                        if (direction.Equals(Direction.Backwards))
                        {
                            AnimateOpacity(AnimateMode.FadeOut, ShareRemotelyPageInfoText);                          
                        }
                        else
                        {                            
                            AnimateHyperlinkButton(AnimateMode.FadeOut);
                            AnimateOpacity(AnimateMode.FadeOut, WelcomePageText);
                        }
                        AnimateOpacity(AnimateMode.FadeIn, ShareNearbyPageInfoText);    
                        break;

                    case 2: // Send Remotely

                        // Coming back from the shake page hides its texts and dims all three shake
                        // grids to 0.1, ready to be lit again by shake-test events on the next
                        // visit.
                        if (direction.Equals(Direction.Backwards))
                        {
                            AnimateOpacity(AnimateMode.FadeOut, ShakeToShowPageText1);
                            AnimateOpacity(AnimateMode.FadeOut, ShakeToShowPageText12);

                            AnimateOpacity(FirstVisibleGrid, 0.1f, TimeSpan.FromMilliseconds(500));
                            AnimateOpacity(SecondVisibleGrid, 0.1f, new TimeSpan(0, 0, 0, 0, 500));
                            AnimateOpacity(ThirdVisibleGrid, 0.1f, new TimeSpan(0, 0, 0, 0, 500));

                        }

                        AnimateOpacity(AnimateMode.FadeIn, ShareRemotelyPageInfoText);
                        break;

                    case 3: // ShakeToShow page

                        // Reaching page 3 backwards from page 4 also resets the grids to 0.1;
                        // entering it forwards only fades out the remote-sharing text.
                        if (direction.Equals(Direction.Backwards))
                        {                            
                            AnimateOpacity(FirstVisibleGrid, 0.1f, new TimeSpan(0, 0, 0, 0, 500));
                            AnimateOpacity(SecondVisibleGrid, 0.1f, new TimeSpan(0, 0, 0, 0, 500));
                            AnimateOpacity(ThirdVisibleGrid, 0.1f, new TimeSpan(0, 0, 0, 0, 500));
                        }
                        else
                        {
                            AnimateOpacity(AnimateMode.FadeOut, ShareRemotelyPageInfoText);
                        }

                        AnimateOpacity(AnimateMode.FadeIn, ShakeToShowPageText1);
                        AnimateOpacity(AnimateMode.FadeIn, ShakeToShowPageText12);

                        break;                    
                   
                    case 4: // Auto-update page

                        // Coming back from the last page removes the start button; coming forwards
                        // fades out both shake-page texts.
                        if (direction.Equals(Direction.Backwards))
                        {      
                            AnimateStartButton(AnimateMode.FadeOut);
                        }
                        else 
                        {
                            AnimateOpacity(AnimateMode.FadeOut, ShakeToShowPageText1);
                            AnimateOpacity(AnimateMode.FadeOut, ShakeToShowPageText12);
                        }

                        AnimateOpacity(AnimateMode.FadeIn, AutoUpdatePageText);
                        break;

                    case 5: // Last page

                        if (direction.Equals(Direction.Backwards))
                        {                            
                            AnimateStartButton(AnimateMode.FadeOut);
                            AnimateOpacity(AnimateMode.FadeOut, DonePageText);
                        }
                        else
                        {
                            // The start button appears only when the last page is reached going
                            // forwards.
                            AnimateOpacity(AnimateMode.FadeIn, DonePageText);
                            AnimateStartButton(AnimateMode.FadeIn);                                
                        }                      
                        break;                   
                }
            }
        }

        /// <summary>
        /// Builds a new 2-second storyboard on every call. A fade in always restarts from opacity
        /// 0, while a fade out runs down from the current opacity.
        /// </summary>
        private void AnimateOpacity(AnimateMode animateMode, DependencyObject animatedObject)
        {
            Storyboard currentStoryboard = null;

            switch (animateMode)
            {
                case AnimateMode.FadeIn:
                    currentStoryboard = GetAnimateInStoryboard(animatedObject);
                    break;

                case AnimateMode.FadeOut:
                    currentStoryboard = GetAnimateOutStoryboard(animatedObject);
                    break;
            }

            if (currentStoryboard != null)
            {
                currentStoryboard.Stop();
                currentStoryboard.Begin();
            }
        }

        /// <summary>
        /// Animates from the current opacity to any target. It is used for the shake grids: 0.1 to
        /// dim them and 1.0 to light them. Callers that pass a TimeSpan rely on its implicit
        /// conversion to Duration.
        /// </summary>
        private void AnimateOpacity(DependencyObject animatedObject, double to, Duration duration)
        {
            Storyboard currentStoryboard = new Storyboard();
            DoubleAnimation animation = new DoubleAnimation();

            animation.EasingFunction = new ExponentialEase() { EasingMode = EasingMode.EaseOut, Exponent = 6 };
            animation.To = to;
            animation.Duration = duration;
            Storyboard.SetTargetProperty(animation, new PropertyPath("Opacity"));
            Storyboard.SetTarget(animation, animatedObject);
            currentStoryboard.Children.Add(animation);

            currentStoryboard.Stop();
            currentStoryboard.Begin();
        }

        /// <summary>
        /// Fade in resets the link to opacity 0 and makes it visible and enabled, leaving the
        /// visible fade to StopFTULinkStoryboardIn. Fade out hides and disables the link at once.
        /// That storyboard is restarted in both modes whenever it exists.
        /// </summary>
        private void AnimateHyperlinkButton(AnimateMode animateMode)
        {
            if (animateMode.Equals(AnimateMode.FadeIn))
            {
                StopFTULink.Opacity = 0;
                StopFTULink.IsEnabled = true;
                StopFTULink.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                StopFTULink.IsEnabled = false;
                StopFTULink.Opacity = 0;
                StopFTULink.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (StopFTULinkStoryboardIn != null)
            {
                StopFTULinkStoryboardIn.Stop();
                StopFTULinkStoryboardIn.Begin();
            }            
        }

        /// <summary>
        /// Follows the same pattern as AnimateHyperlinkButton, here for StartBeamingBtn and its
        /// StartBeamingBtnStoryboardIn.
        /// </summary>
        private void AnimateStartButton(AnimateMode animateMode)
        {
            if (animateMode.Equals(AnimateMode.FadeIn))
            {
                StartBeamingBtn.Opacity = 0;
                StartBeamingBtn.IsEnabled = true;
                StartBeamingBtn.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                StartBeamingBtn.IsEnabled = false;
                StartBeamingBtn.Opacity = 0;
                StartBeamingBtn.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (StartBeamingBtnStoryboardIn != null)
            {
                StartBeamingBtnStoryboardIn.Stop();
                StartBeamingBtnStoryboardIn.Begin();
            }
        }

        private Storyboard GetAnimateInStoryboard(DependencyObject animatedObject)
        {
            Storyboard currentStoryboard = new Storyboard();
            DoubleAnimation animation = new DoubleAnimation();

            animation.EasingFunction = new ExponentialEase() { EasingMode = EasingMode.EaseOut, Exponent = 6 };
            animation.From = 0;
            animation.To = 1;
            animation.Duration = new Duration(new TimeSpan(0, 0, 2));
            Storyboard.SetTargetProperty(animation, new PropertyPath("Opacity"));
            Storyboard.SetTarget(animation, animatedObject);
            currentStoryboard.Children.Add(animation);

            return currentStoryboard;
        }

        /// <summary>
        /// Unlike the fade-in storyboard, no From is set, so a fade out that starts in the middle
        /// of a fade in runs down from the current opacity without a jump.
        /// </summary>
        private Storyboard GetAnimateOutStoryboard(DependencyObject animatedObject)
        {
            Storyboard currentStoryboard = new Storyboard();
            DoubleAnimation animation = new DoubleAnimation();

            animation.EasingFunction = new ExponentialEase() { EasingMode = EasingMode.EaseOut, Exponent = 6 };
            animation.To = 0;
            animation.Duration = new Duration(new TimeSpan(0, 0, 2));
            Storyboard.SetTargetProperty(animation, new PropertyPath("Opacity"));
            Storyboard.SetTarget(animation, animatedObject);
            currentStoryboard.Children.Add(animation);

            return currentStoryboard;
        }

        #endregion Pan & Flick Handling

        #region Event Handling

        /// <summary>
        /// Tapping the welcome-page text runs the view model's StartButtonCommand with a null
        /// parameter.
        /// </summary>
        private void WelcomePageButtonText_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            HelpViewModel viewModel = DataContext as HelpViewModel;
            viewModel.StartButtonCommand.Execute(null);
        }

        /// <summary>
        /// Events 1 to 3 light the three grids in turn over 500 ms. Event 3 also arms a 5-second
        /// timer that advances the tour if event 4 does not come first. Event 4 advances at once
        /// with the slower flick duration. Other numbers are ignored.
        /// </summary>
        private void OnShakeTestEvent(object sender, ShakeTestEventArgs e)
        {
            switch (e.ShakeTestNumber)
            {
                case 1:
                    AnimateOpacity(FirstVisibleGrid, 1.0, m_OpacityDuration);
                    break;

                case 2:
                    AnimateOpacity(SecondVisibleGrid, 1.0, m_OpacityDuration);
                    break;

                case 3:
                    AnimateOpacity(ThirdVisibleGrid, 1.0, m_OpacityDuration);
                    CreateTimer();
                    StartTimer();
                    break;

                case 4:                    
                    Flick(Direction.Forwards, ContentScrollViewer.HorizontalOffset, m_FlickDuration);
                    break;
            }
        }

        /// <summary>
        /// Creates the timer only when none exists, so a repeated event 3 reuses it. Its tick
        /// advances one page. That move leaves page 3, so Flick calls StopTimer, which stops and
        /// discards the timer, and a later CreateTimer builds a fresh one.
        /// </summary>
        private void CreateTimer()
        {
            if (m_Timer == null)
            {
                m_Timer = new DispatcherTimer();
                m_Timer.Interval = TimeSpan.FromSeconds(5);
                m_Timer.Tick += (o, arg) =>
                {                   
                    Flick(Direction.Forwards, ContentScrollViewer.HorizontalOffset, m_FlickDuration);
                };
            }
        }

        private void StartTimer()
        {
            if (m_Timer != null)
            {
                m_Timer.Start();
            }
        }

        /// <summary>
        /// Nulling the field after stopping lets CreateTimer build a new timer, with its own tick
        /// handler, for the next shake test.
        /// </summary>
        private void StopTimer()
        {
            if (m_Timer != null)
            {
                m_Timer.Stop();
                m_Timer = null;
            }
        }

        #endregion Event Handling

        #region Private Members
        private List<double> m_Boundaries;
        /// <summary>
        /// Static, so it is shared by every Help instance. OnDragStarted sets it, and drag or
        /// gesture completion clears it.
        /// </summary>
        private static bool m_DragStarted = false;
        /// <summary>
        /// True once the current gesture or a programmatic move has already changed page; it keeps
        /// OnDragCompleted from snapping again.
        /// </summary>
        private bool m_IsFlicked;
        private int m_SelectedIndex;
        /// <summary>
        /// Starts at -1 so it differs from the initial index 0 until the first Flick.
        /// </summary>
        private int m_PreviousIndex = -1;
        private Direction m_CurrentDirection;
        private Storyboard m_OffsetStoryboard;
        private DoubleAnimation m_OffsetAnimation;
        private HelpViewModel m_viewModel;
        private DispatcherTimer m_Timer;
        private Components.Touch.GestureListener m_gestureListener;
        private bool m_IsGestureOnTarget;
        #endregion Private Members

    }
}
