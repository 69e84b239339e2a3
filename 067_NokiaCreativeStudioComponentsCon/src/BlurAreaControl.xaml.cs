using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Nokia.CreativeStudio.ViewModel;
using Nokia.CreativeStudio.ViewModel.AutofacIntegration;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.Model.Contracts;
using System.Windows.Threading;

namespace Nokia.CreativeStudio.Components.Controls
{
    public partial class BlurAreaControl : AutofacAwareUserControl
    {
        #region Constants
        /// <summary>
        /// Smallest diameter (circle) or height (band) a pinch can shrink a blur area to, in
        /// device-independent pixels.
        /// </summary>
        private const double MinBlurSize = 50;
        /// <summary>
        /// Seconds the blur area stays fully visible after the last show or manipulation before the
        /// fade-out animation starts.
        /// </summary>
        private const int Interval = 2;
        #endregion Constants


        #region Private Fields

        /// <summary>
        /// The current blur tool, so far radial or tilt.
        /// </summary>
        ToolId _currentBlurTool = ToolId.BlurCircularTool;

        /// <summary>
        /// Single-shot timer: OnTimerTick stops it, so each Start gives exactly one fade-out. Every
        /// path that shows the area stops it first so a pending fade cannot hide the area
        /// mid-gesture.
        /// </summary>
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// Set by any ManipulationDelta so ManipulationCompleted only re-applies the blur when the
        /// area actually moved or scaled, not after a plain touch.
        /// </summary>
        private bool _manipulationDeltaOccured;

        #endregion Private Fields


        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BlurAreaControl" /> class.
        /// </summary>
        public BlurAreaControl()
        {
            InitializeComponent();

            // BlurViewModel is still null here unless set by the base constructor; Activate and
            // the handlers assume it has been assigned before they run.
            DataContext = BlurViewModel;

            _timer = new DispatcherTimer();
            _timer.Tick += OnTimerTick;
            _timer.Interval = TimeSpan.FromSeconds(Interval);
        }
        #endregion Public Constructors

        #region Public Properties
        public event EventHandler OnBlurAreaManipulationStarted;  
        public event EventHandler OnBlurAreaManipulationCompleted;  
        public event EventHandler OnBlurAreaTap;  

        /// <summary>
        /// Gets or sets the BlurViewModel
        /// </summary>
        public BlurViewModel BlurViewModel { get; set; }

        #endregion Public Properties


        #region Public Methods

        /// <summary>
        /// Activates BlurAreaControl.
        /// </summary>
        public void Activate()
        {
            CircularBlurArea.Visibility = Visibility.Collapsed;
            RectangularBlurArea.Visibility = Visibility.Collapsed;
            // Activate and Deactivate must be paired; calling Activate twice subscribes the
            // handlers twice and each change then restarts the fade twice.
            BlurViewModel.BlurModeChanged += OnBlurModeChanged;
            BlurViewModel.BlurStateChanged += OnBlurStateChanged;
            // Sizes the layout for the orientation already known to the view model, since no
            // orientation change may arrive while active.
            SetLayoutRootDimension(BlurViewModel.AppPageOrientation);
        }
        
        /// <summary>
        /// Deactivates BlurAreaControl.
        /// </summary>
        public void Deactivate()
        {
            BlurViewModel.BlurModeChanged -= OnBlurModeChanged;
            BlurViewModel.BlurStateChanged -= OnBlurStateChanged;
        }

        /// <summary>
        /// Resets the blur area to its default state.
        /// </summary>
        public void ResetBlurArea()
        {
            BlurViewModel.ResetBlurArea();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Handles Tap event on LayoutRoot.
        /// Raises the OnBlurAreaTap event.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void LayoutRoot_Tap(object sender, GestureEventArgs e)
        {
            if (OnBlurAreaTap != null)
                {
                OnBlurAreaTap(this, e);
                }
        }

        /// <summary>
        /// Handles the BlurModeChanged event of the view model. Handles the Blur BlurMode changes.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void OnBlurModeChanged(object sender, EventArgs e)
        {
            // Only a real switch between radial and tilt restarts the show/fade cycle; reselecting
            // the same tool does nothing.
            if (BlurViewModel.SelectedSliderItem.Id != _currentBlurTool)
            {
            _currentBlurTool = BlurViewModel.SelectedSliderItem.Id;

                RectangularAnimation.Stop();
                CircularAnimation.Stop();
                _timer.Stop();
                ShowBlurArea();
            _timer.Start();
        }
        }

        /// <summary>
        /// Turning blur off does not hide the area here; it simply fades out if a timer is already
        /// running.
        /// </summary>
        public void OnBlurStateChanged(object sender, EventArgs e)
        {
            if (BlurViewModel.BlurState != BlurToggle.Off)
            {
                RectangularAnimation.Stop();
                CircularAnimation.Stop();
                _timer.Stop();
                ShowBlurArea();
                _timer.Start(); 
            }
        }

        /// <summary>
        /// Handles the ManipulationCompleted event of the blurArea control.
        /// </summary>
        /// <param name="e">The <see cref="ManipulationCompletedEventArgs" /> instance containing the event data.</param>
        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            if(OnBlurAreaManipulationCompleted != null)
            {
                OnBlurAreaManipulationCompleted(this, e);
            }
            // Restarted before the blur is applied so the area fades two seconds after the finger
            // lifts, regardless of whether anything moved.
            _timer.Start();
            if (_manipulationDeltaOccured)
        {
                BlurViewModel.ApplyBlur(false);
            _manipulationDeltaOccured = false;
        }
            base.OnManipulationCompleted(e);
        }

        /// <summary>
        /// Handles the ManipulationStarted event of the blurArea control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The <see cref="ManipulationStartedEventArgs" /> instance containing the event data.</param>
        private void LayoutRoot_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            if(OnBlurAreaManipulationStarted != null)
            {
                OnBlurAreaManipulationStarted(sender, e);
            }
            // Stops any running fade so the area is shown at full opacity for the whole gesture;
            // the timer restarts in OnManipulationCompleted.
            RectangularAnimation.Stop();
            CircularAnimation.Stop();
            _timer.Stop();
            
            ShowBlurArea();
        }
        
        /// <summary>
        /// Handles the ManipulationDelta event of the blurArea control.Depending on the selected blurArea tool move and scale the area.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The <see cref="ManipulationDeltaEventArgs" /> instance containing the event data.</param>
        private void LayoutRoot_OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
                _manipulationDeltaOccured = true;
                Windows.Foundation.Rect imageDisplayedRect = BlurViewModel.GetImageDisplayRect();
                if (CircularBlurArea.Visibility == Visibility.Visible)
                {
                    var areaX = Canvas.GetLeft(CircularBlurArea);
                    var areaY = Canvas.GetTop(CircularBlurArea);
                    // The circle is square-sized, so half of ActualWidth is its radius; the centre
                    // is captured before translation so a pinch scales about the old centre.
                    var r = CircularBlurArea.ActualWidth / 2;
                    var centreX = areaX + r;
                    var centreY = areaY + r;
                    areaX += e.DeltaManipulation.Translation.X;
                    areaY += e.DeltaManipulation.Translation.Y;
                    //Handle scale
                    if (e.PinchManipulation != null)
                    {
                        // Example: radius 100 with DeltaScale 1.1 gives diameter 220, then clamped
                        // to at least 50 and at most the longer side of the displayed image.
                        var scaledSize = r * e.PinchManipulation.DeltaScale * 2;
                        scaledSize = Math.Min(Math.Max(MinBlurSize, scaledSize), Math.Max(imageDisplayedRect.Width, imageDisplayedRect.Height));
                        r = scaledSize / 2;
                        // Recentring on the pre-move centre discards this delta's translation
                        // whenever a pinch is present.
                        areaX = centreX - r;
                        areaY = centreY - r;
                        CircularBlurArea.Height = scaledSize;
                        CircularBlurArea.Width = scaledSize;
                    }
                    // Lets the circle's centre reach but not pass the image edges, so up to half
                    // the circle may hang outside. Example: image X 0, width 480, radius 60 gives
                    // left between -60 and 420.
                    areaX = Math.Min(Math.Max(-r + imageDisplayedRect.X, areaX), (imageDisplayedRect.Width) + imageDisplayedRect.X - r);
                    areaY = Math.Min(Math.Max(-r + imageDisplayedRect.Y, areaY), (imageDisplayedRect.Height) + imageDisplayedRect.Y - r);
                    Canvas.SetLeft(CircularBlurArea, areaX);
                    Canvas.SetTop(CircularBlurArea, areaY);
                }
                else if (RectangularBlurArea.Visibility == Visibility.Visible)
                {
                    // The band spans the full width, so only vertical position and height change.
                    var areaY = Canvas.GetTop(RectangularBlurArea);
                    var height = RectangularBlurArea.ActualHeight;
                    var centreY = areaY + height / 2;
                  
                    areaY += e.DeltaManipulation.Translation.Y;

                    if (e.PinchManipulation != null)
                    {
                        height = RectangularBlurArea.ActualHeight * e.PinchManipulation.DeltaScale;
                        // Example: height 200 with DeltaScale 0.2 gives 40, raised to 50; height
                        // never exceeds the displayed image height.
                        height = Math.Max(Math.Min(height, imageDisplayedRect.Height), MinBlurSize);
                        RectangularBlurArea.Height = height;
                        areaY = centreY - height / 2;
                    }
                    // Unlike the circle, the band is kept wholly inside the image vertically. If
                    // the band is taller than the image, the Min wins and the top may rise above
                    // the image.
                    areaY = Math.Min(Math.Max(imageDisplayedRect.Y, areaY), imageDisplayedRect.Height + imageDisplayedRect.Y - height);
                    Canvas.SetTop(RectangularBlurArea, areaY);
                }
        }
              
        /// <summary>
        /// Handles the Tick event of the _timer control. Play the collapse area animation.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnTimerTick(object sender, EventArgs e)
        {
            // Stopped first so the timer fires only once per Start.
            _timer.Stop();
            CollapseBlurAreaAnimation();
        }

        /// <summary>
        /// Display blur area
        /// </summary>
        private void ShowBlurArea()
        {
            // Tools other than radial and tilt show nothing.
            if (BlurViewModel.SelectedSliderItem.Id == ToolId.BlurCircularTool)
            {
                RectangularBlurArea.Visibility = Visibility.Collapsed;
                CircularBlurArea.Visibility = Visibility.Visible;
                CircularBlurArea.Opacity = 1;
            }
            else if (BlurViewModel.SelectedSliderItem.Id == ToolId.BlurTiltTool)
            {
                CircularBlurArea.Visibility = Visibility.Collapsed;
                RectangularBlurArea.Visibility = Visibility.Visible;
                RectangularBlurArea.Opacity = 1;
            }
        }

        /// <summary>
        /// Play the collapse area animation.
        /// </summary>
        private void CollapseBlurAreaAnimation()
        {
            if (CircularBlurArea.Visibility == Visibility.Visible)
            {
                CircularAnimation.Begin();
            }
            // Not an else: if both areas are visible, both fade.
            if (RectangularBlurArea.Visibility == Visibility.Visible)
            {
                RectangularAnimation.Begin();
            }
        }

        /// <summary>
        /// Handles the Completed event of the animation control. Collapses the blur areas on completion
        /// of animation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void AnimationCompleted(object sender, EventArgs e)
        {
            // Hides both areas whichever animation finished; ShowBlurArea resets Opacity to 1
            // because the animation leaves it at its faded value.
            CircularBlurArea.Visibility = Visibility.Collapsed;
            RectangularBlurArea.Visibility = Visibility.Collapsed;
        }

                /// <summary>
        /// Implements OnOrientationChanged to adjust the layout dimensions accordingly
        /// </summary>
        /// <param name="orientation"></param>
        public void OnOrientationChanged(PageOrientation orientation)
        {
            SetLayoutRootDimension(orientation);
        }

        private void SetLayoutRootDimension(PageOrientation orientation)
        {
            switch (orientation)
            {
                // LandscapeRight alone gets explicit size, with the host's width and height
                // swapped. Every other orientation returns to NaN, meaning auto size from layout.
                case PageOrientation.LandscapeRight:
                    Height = Application.Current.Host.Content.ActualWidth;
                    Width = Application.Current.Host.Content.ActualHeight;
                    break;
                default:
                    Height = Double.NaN;
                    Width = Double.NaN;
                    break;
            }
        }
        #endregion Private Methods  
}
}
