using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Nokia.CreativeStudio.Components;
using Nokia.CreativeStudio.ViewModel;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.L10n.Resx;

namespace Nokia.CreativeStudio.Components.Controls
{
    public partial class BlurToolsControl : RotatingControlBase
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BlurToolsControl" /> class.
        /// </summary>
        public BlurToolsControl()
        {
            this.InitializeComponent();
            // BlurViewModel is normally not set yet at this point, which leaves DataContext null;
            // OnLoaded retries once the property has been injected.
            this.DataContext = BlurViewModel;
            //Store all the elements which  needs to be rotated
            this.SetRotationElementsAndContainers();

            //subcribe to the Loaded event of the control. Set the DataContext after inflation
            this.Loaded += OnLoaded;

            // Both sliders take the localized flow direction so they run right-to-left in
            // right-to-left languages; Enum.Parse throws if the resource string is not a
            // FlowDirection name.
            this.BlurSliderVertical.FlowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);
            this.BlurSliderHorizontal.FlowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);

            //assign all the storyboards to base storyboards
            StoryboardShowPortrait = StoryboardShowBlurToolsOnPortrait;
            StoryboardShowLandscapeLeft = StoryboardShowBlurToolsOnLandscapeLeft;
            StoryboardShowLandscapeRight = StoryboardShowBlurToolsOnLandscapeRight;

            StoryboardHidePortrait = StoryboardHideBlurToolsOnPortrait;
            StoryboardHideLandscapeLeft = StoryboardHideBlurToolsOnLandscapeLeft;
            StoryboardHideLandscapeRight = StoryboardHideBlurToolsOnLandscapeRight;

            // Starts hidden in portrait so the toolbar is invisible until the base class plays a
            // show storyboard.
            StoryboardHideBlurToolsOnPortrait.Begin();
            UiControlId = Nokia.CreativeStudio.Model.ToolGroupId.Blur;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            //assign local ViewModel (defined in xaml) if DataContext is not already assigned
            if (this.DataContext == null)
            {
                this.DataContext = this.BlurViewModel;
            }
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets the BlurViewModel
        /// </summary>

        public BlurViewModel BlurViewModel
        {
            get;
            set;
        }

        public FloatingTextViewModel FloatingTextViewModel
        {
            get;
            set;
        }
        #endregion Public Properties

        #region Public methods

        /// <summary>
        /// Hide all the secondary tools specific to BlurToolsControl
        /// </summary>

        public override void ResetViewState(PageOrientation pageOrientation)
        {
            this.BlurSliderVertical.Visibility = Visibility.Collapsed;
            this.BlurSliderHorizontal.Visibility = Visibility.Collapsed;

            // Unchecking both leaves no blur shape selected until the user picks one.
            this.RadialBtn.IsChecked = false;
            this.TiltBtn.IsChecked = false;
            this.BlurIntensityBtn.IsEnabled = false;
            base.ResetViewState(pageOrientation);
        }

        /// <summary>
        /// Asks view-model to activate
        /// </summary>
        public void Activate()
        {
            // Subscribes before activating the view model so state events raised during Activate
            // reach this control.
            this.BlurViewModel.BlurStateChanged += this.BlurStateChanged;
            this.BlurViewModel.BlurToggleEnableChanged += this.BlurToggleEnableChanged;
            BlurViewModel.Activate();
            // Shows the slider right away if the view model is already in intensity state, since
            // no state change event will announce it.
            this.EnableSlider();
        }

        /// <summary>
        /// Asks view-model to deactivate
        /// </summary>
        public void Deactivate()
        {
            // Deactivates the view model before unsubscribing, so the final state change still
            // hides the slider.
            BlurViewModel.DeactivateBlur();
            this.BlurViewModel.BlurStateChanged -= this.BlurStateChanged;
            this.BlurViewModel.BlurToggleEnableChanged -= this.BlurToggleEnableChanged;
        }
        
        /// <summary>
        /// Implements OnOrientationChanged to adjust the visual state accordingly
        /// It also asks its child control(s) to do the same
        /// </summary>
        /// <param name="pageOrientation"></param>
        public override void OnOrientationChanged(PageOrientation pageOrientation)
        {
            // Stored first so BlurAreaControl.Activate can size itself from the latest
            // orientation.
            this.BlurViewModel.AppPageOrientation = pageOrientation;
            switch (pageOrientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    {
                        // Swaps sliders only if one is already shown, so a hidden slider stays
                        // hidden across rotation.
                        if (this.BlurSliderHorizontal.Visibility == Visibility.Visible)
                        {
                            this.BlurSliderVertical.Visibility = Visibility.Visible;
                            this.BlurSliderHorizontal.Visibility = Visibility.Collapsed;
                        }

                        break;
                    }
                default:
                    {
                        if (this.BlurSliderVertical.Visibility == Visibility.Visible)
                        {
                            this.BlurSliderHorizontal.Visibility = Visibility.Visible;
                            this.BlurSliderVertical.Visibility = Visibility.Collapsed;
                        }

                        break;
                    }
            }

            base.OnOrientationChanged(pageOrientation);
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Resets VM depending on toggle buttons user pressed. Only one toggle button can be checked at any point of time.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void ToggleBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is IconToggleButton)
            {
                var toggleBtn = sender as IconToggleButton;

                // Tags are compared as strings, so each button needs a non-null Tag; unchecking
                // the others keeps radial and tilt mutually exclusive.
                if (toggleBtn.Tag.ToString() != RadialBtn.Tag.ToString())
                {
                    this.RadialBtn.IsChecked = false;
                }
                if (toggleBtn.Tag.ToString() != TiltBtn.Tag.ToString())
                {
                    this.TiltBtn.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Handles the ManipulationStarted event of the slider control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The <see cref="ManipulationStartedEventArgs" /> instance containing the event data.</param>
        private void Slider_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            // FloatingTextViewModel must be set before the slider is touched, or these handlers
            // throw.
            FloatingTextViewModel.ShowSliderValue = true;
            VisualStateManager.GoToState(this, SliderAction.Name, true);
        }

        /// <summary>
        /// Handles the ManipulationCompleted event of the slider control.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The <see cref="ManipulationCompletedEventArgs" /> instance containing the event data.</param>
        private void Slider_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            VisualStateManager.GoToState(this, SliderActionCompleted.Name, true);
            // Blur is applied once when the drag ends, not for every value change.
            this.BlurViewModel.ApplyBlur(false);
             FloatingTextViewModel.ShowSliderValue = false;
        }

        /// <summary>
        /// Handles the DoubleTap event of the slider control.Reset the slider value to initial value
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The <see cref="GestureEventArgs" /> instance containing the event data.</param>
        private void OnSlider_DoubleTap(object sender, GestureEventArgs e)
        {
            BlurViewModel.ResetSliderValue();
        }

        // Handles the click of the blur toggle button
        private void BlurIntensityBtn_OnClick(object sender, RoutedEventArgs e)
            {
            this.BlurViewModel.SetToNextBlurState();
        }

               /// <summary>
        /// Stores the control that needs rotation into a list
        /// The control list will be used in the apply rotation method
        /// </summary>
        private void SetRotationElementsAndContainers()
        {
            //rotated controls
            RotationElements = new List<UIElement>()
                                   {
                                         this.TiltBtn, this.RadialBtn, this.BlurIntensityBtn
                                   };

            //rotated containers
            RotationContainers = new List<UIElement>()
                                     {
                                          this.TiltBtnOrientationWrap, this.RadialBtnOrientationWrap, this.BlurIntensityBtnOrientationWrap
                                     };
        }

        /// <summary>
        /// Handles view model blur state changed event.
        /// </summary>
        /// <param name="sender">>The event source.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void BlurStateChanged(object sender, EventArgs e)
        {
            BlurToggle state = BlurViewModel.BlurState;
            switch (state)
            {
                case BlurToggle.Manual:
                {
                    EnableSlider();
                    break;
                }
                default:
                {
                    DisableSlider();
                    break;
                }
            }
        }

        private void BlurToggleEnableChanged(object sender, EventArgs e)
        {
            this.BlurIntensityBtn.IsEnabled = BlurViewModel.BlurToggleBtnEnabled;
        }

        /// <summary>
        /// Enable slider.
        /// </summary>
        private void EnableSlider()
        {
            // Shows only the slider that matches the current orientation: vertical in any
            // landscape, horizontal otherwise.
            if (BlurViewModel.BlurState == BlurToggle.Manual)
            {
                switch (CurrentOrientation)
                {
                    case PageOrientation.Landscape:
                    case PageOrientation.LandscapeLeft:
                    case PageOrientation.LandscapeRight:
                    {
                        this.StoryboardShowVerticalSlider.Begin();
                        break;
                    }
                    default:
                    {
                        this.StoryboardShowHorizontalSlider.Begin();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Hide the visible slider.
        /// </summary>
        private void DisableSlider()
        {
            // Only one slider is expected to be visible, so only that one gets a hide animation.
            if (this.BlurSliderHorizontal.Visibility == Visibility.Visible)
            {
                this.StoryboardHideHorizontalSlider.Begin();
            }
            else if (this.BlurSliderVertical.Visibility == Visibility.Visible)
            {
                this.StoryboardHideVerticalSlider.Begin();
            }
        }
        #endregion Private methods
}
}
