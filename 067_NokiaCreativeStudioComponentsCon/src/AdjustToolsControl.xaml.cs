/*
 * Hosts the Adjust tool panel, which holds five adjustment toggle buttons that act as one group,
 * an autofix panel and a value slider. The slider lies horizontal in portrait and vertical in
 * landscape. Checking a toggle unchecks the others, and if the autofix panel is showing, a
 * storyboard swaps it for the slider. A click that leaves no toggle checked swaps the panel back.
 * Slider gestures pass the start value, history and reset requests to AdjustViewModel and switch
 * FloatingTextViewModel's value display, so both properties must be set before the slider is used.
 * On rotation a visible slider moves to the matching axis, and the rotation lists built in the
 * constructor go to the base class.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.Model.Contracts;
using Nokia.CreativeStudio.ViewModel;
using Nokia.CreativeStudio.L10n.Resx;

namespace Nokia.CreativeStudio.Components.Controls
{
    /// <summary>
    /// Control for displaying and maniputaling the Adjust tools available on the page
    /// </summary>
    public partial class AdjustToolsControl : RotatingControlBase
    {
        /// <summary>
        /// Property for the Adjust Tools ViewModel contining the methods for applying the adjusments.
        /// </summary>
        public AdjustViewModel AdjustViewModel { get; set; }

        /// <summary>
        /// Read by the slider manipulation handlers to show and hide the floating slider value, so
        /// it must be assigned before the first drag.
        /// </summary>
        public FloatingTextViewModel FloatingTextViewModel { get; set; }

        /// <summary>
        /// Constructor for initializing the control
        /// </summary>
        public AdjustToolsControl()
        {
            InitializeComponent();

            // Takes whatever AdjustViewModel holds at this point; OnLoaded assigns it again later
            // if the context is still null.
            DataContext = AdjustViewModel;
            SetRotationElementsAndContainers();

            // Workaround for sliders which lost the datacontext after retreiving the
            // control from cache in the app bar scenario
            Loaded += OnLoaded;

            // Parses the localized resource string into a FlowDirection so both sliders follow the
            // language's reading direction; Enum.Parse throws if the string is not a FlowDirection
            // member name.
            this.AdjustValueSliderVertical.FlowDirection = (System.Windows.FlowDirection)Enum.Parse(typeof(System.Windows.FlowDirection), AppResources.ResourceFlowDirection);
            this.AdjustValueSliderHorizontal.FlowDirection = (System.Windows.FlowDirection)Enum.Parse(typeof(System.Windows.FlowDirection), AppResources.ResourceFlowDirection);
            // Registers the control's own show and hide storyboards for each orientation with the
            // properties inherited from RotatingControlBase.
            this.StoryboardShowPortrait = this.StoryboardShowAdjustToolPanelOnPortrait;
            this.StoryboardShowLandscapeLeft = this.StoryboardShowAdjustToolsOnLandscapeLeft;
            this.StoryboardShowLandscapeRight = this.StoryboardShowAdjustToolsOnLandscapeRight;

            this.StoryboardHidePortrait = this.StoryboardHideAdjustToolsOnPortrait;
            this.StoryboardHideLandscapeLeft = this.StoryboardHideAdjustToolsOnLandscapeLeft;
            this.StoryboardHideLandscapeRight = this.StoryboardHideAdjustToolsOnLandscapeRight;
            // Runs the portrait hide storyboard straight away, before any orientation has been
            // reported to the control.
            StoryboardHideAdjustToolsOnPortrait.Begin();

            // Identifies this control as the Adjust tool group.
            UiControlId = ToolGroupId.Adjust;
        }

        /// <summary>
        /// Method for initializing the ViewModel and setting it as the DataContext
        /// </summary>
        /// <param name="routedEventArgs"> Event argument for the event that has occured (here called loaded).</param>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Fills only an empty context, so a DataContext set elsewhere is kept.
            if (DataContext == null)
            {
                DataContext = AdjustViewModel;
            }
        }

        /// <summary>  
        /// Resets the state of the ButtonIcon toggle buttons including orientation changes.
        /// </summary>
        public override void ResetViewState(PageOrientation pageOrientation)
        {
            // Restores the start layout: both sliders collapsed and transparent, and the autofix
            // panel visible and opaque. ToggleBtn_Checked tests this same autofix visibility to
            // decide whether to run its swap storyboard.
            AdjustValueSliderHorizontal.Visibility = Visibility.Collapsed;
            AdjustValueSliderHorizontal.Opacity = 0;
            AdjustValueSliderVertical.Visibility = Visibility.Collapsed;
            AdjustValueSliderVertical.Opacity = 0;
            AutofixPanel.Visibility = Visibility.Visible;
            AutofixPanel.Opacity = 1;
            base.ResetViewState(pageOrientation);
        }
        
        public void Activate()
        {
            AdjustViewModel.Activate();
        }

        public override void OnOrientationChanged(PageOrientation pageOrientation)
        {
            // Stores the orientation in the view model before any slider is moved.
            AdjustViewModel.AppPageOrientation = pageOrientation;
            switch (pageOrientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    // A slider is swapped only if one is showing; for example, a visible
                    // horizontal slider on a turn to LandscapeLeft becomes the vertical one at
                    // opacity 1, and the horizontal one is collapsed. With the autofix panel
                    // showing, nothing changes.
                    if (AdjustValueSliderHorizontal.Visibility == Visibility.Visible)
                    {
                        AdjustValueSliderVertical.Visibility = Visibility.Visible;
                        AdjustValueSliderVertical.Opacity = 1;
                        AdjustValueSliderHorizontal.Visibility = Visibility.Collapsed;
                        AdjustValueSliderHorizontal.Opacity = 0;
                    }
                    break;
                // Covers Portrait and every other non-landscape value.
                default:
                    if (AdjustValueSliderVertical.Visibility == Visibility.Visible)
                    {
                        AdjustValueSliderHorizontal.Visibility = Visibility.Visible;
                        AdjustValueSliderVertical.Opacity = 0;
                        AdjustValueSliderVertical.Visibility = Visibility.Collapsed;
                        AdjustValueSliderHorizontal.Opacity = 1;
                    }
                    break;
            }

            base.OnOrientationChanged(pageOrientation);
        }

        private void ToggleBtn_Checked(object sender, RoutedEventArgs e)
        {
            IconToggleButton btn = sender as IconToggleButton;
            // Ignores senders that are not IconToggleButton or whose Tag is not an IPickerItem.
            if (btn != null && btn.Tag != null && btn.Tag is IPickerItem)
            {
                // The comparison uses Id, so the button just checked is never unchecked; a button
                // whose Tag is not an IPickerItem is skipped and keeps its state.
                IPickerItem resource = btn.Tag as IPickerItem;

                //Uncheck all buttons from groups other than the one passed in parameter.
                if (AdjustmentOneBtn.Tag is IPickerItem && resource.Id != (AdjustmentOneBtn.Tag as IPickerItem).Id)
                {
                    AdjustmentOneBtn.IsChecked = false;
                }
                if (AdjustmentTwoBtn.Tag is IPickerItem && resource.Id != (AdjustmentTwoBtn.Tag as IPickerItem).Id)
                {
                    AdjustmentTwoBtn.IsChecked = false;
                }
                if (AdjustmentThreeBtn.Tag is IPickerItem && resource.Id != (AdjustmentThreeBtn.Tag as IPickerItem).Id)
                {
                    AdjustmentThreeBtn.IsChecked = false;
                }
                if (AdjustmentFourBtn.Tag is IPickerItem && resource.Id != (AdjustmentFourBtn.Tag as IPickerItem).Id)
                {
                    AdjustmentFourBtn.IsChecked = false;
                }
                if (AdjustmentFiveBtn.Tag is IPickerItem && resource.Id != (AdjustmentFiveBtn.Tag as IPickerItem).Id)
                {
                    AdjustmentFiveBtn.IsChecked = false;
                }

                // The storyboard runs only when the autofix panel is still showing; moving from
                // one adjustment to another keeps the slider already on screen.
                if (AutofixPanel.Visibility == Visibility.Visible)
                {
                    switch (CurrentOrientation)
                    {
                        case PageOrientation.Landscape:
                        case PageOrientation.LandscapeLeft:
                        case PageOrientation.LandscapeRight:
                            StoryboardHideAutofixPanelShowSliderOnVertical.Begin();
                            break;
                        default:
                            StoryboardHideAutofixPanelShowSliderOnHorizontal.Begin();
                            break;
                    }
                }
            }
        }

        private void ToggleBtn_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so null counts as unchecked; when the click leaves all
            // five buttons unchecked, the autofix panel is shown again for the current
            // orientation.
            if (!((AdjustmentOneBtn.IsChecked == true) || (AdjustmentTwoBtn.IsChecked == true)
                || (AdjustmentThreeBtn.IsChecked == true) || (AdjustmentFourBtn.IsChecked == true)
                || (AdjustmentFiveBtn.IsChecked == true)))
            {
                switch (CurrentOrientation)
                {
                    case PageOrientation.Landscape:
                    case PageOrientation.LandscapeLeft:
                    case PageOrientation.LandscapeRight:
                        // In landscape the running SliderAction animation is stopped and the state
                        // jumps to SliderActionCompleted without a transition, before the panel
                        // swap begins.
                        SliderAction.Storyboard.Stop();
                        VisualStateManager.GoToState(this, "SliderActionCompleted", false);
                        StoryboardShowAutofixPanelHideSliderOnVertical.Begin();
                        break;
                    default:
                        StoryboardShowAutofixPanelHideSliderOnHorizontal.Begin();
                        break;
                }
            }
        }

        private void AdjustValueSlider_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            // Shows the floating value and records the slider value at the start of the drag in
            // the view model, then enters the SliderAction visual state.
            FloatingTextViewModel.ShowSliderValue = true;
            AdjustViewModel.SliderInitialValue = (sender as Slider).Value;
            VisualStateManager.GoToState(this, "SliderAction", true);
        }

        private void AdjustValueSlider_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Adds the finished drag to the view model's history before leaving the SliderAction
            // state and hiding the floating value.
            AdjustViewModel.AddSliderValueToHistory();
            VisualStateManager.GoToState(this, "SliderActionCompleted", true);
            FloatingTextViewModel.ShowSliderValue = false;
        }

        private void Slider_DoubleTap(object sender, GestureEventArgs e)
        {
            // A double tap hands the reset to the view model and does not touch the visual state.
            AdjustViewModel.ResetSliderValue();
        }

        #region ORIENTATION CHANGE
        private void SetRotationElementsAndContainers()
        {
            // The two lists hold eleven items each in the same order, so each element and its
            // OrientationWrap share an index.
            this.RotationElements = new List<UIElement> { 
                this.AutofixBtn, this.AdjustmentOneBtn, this.AdjustmentTwoBtn, this.AdjustmentThreeBtn, this.AdjustmentFourBtn, this.AdjustmentFiveBtn,
                this.AdjustmentOneValue, this.AdjustmentTwoValue, this.AdjustmentThreeValue, this.AdjustmentFourValue, this.AdjustmentFiveValue
            };

            this.RotationContainers = new List<UIElement> { 
                this.AutofixBtnOrientationWrap, this.AdjustmentOneBtnOrientationWrap, this.AdjustmentTwoBtnOrientationWrap, this.AdjustmentThreeBtnOrientationWrap, this.AdjustmentFourBtnOrientationWrap, this.AdjustmentFiveBtnOrientationWrap,
                this.AdjustmentOneValueOrientationWrap, this.AdjustmentTwoValueOrientationWrap, this.AdjustmentThreeValueOrientationWrap, this.AdjustmentFourValueOrientationWrap, this.AdjustmentFiveValueOrientationWrap
            };
        }

        #endregion
    }
}
