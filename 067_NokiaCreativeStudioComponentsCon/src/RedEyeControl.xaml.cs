/*
 * Red-eye tool panel. The constructor hands the base class per-orientation show and hide
 * storyboards, rotation elements and a tool group id, and starts the portrait hide animation. The
 * add and remove buttons toggle each other's visibility, so only one of them is shown after either
 * is clicked.
 */
using System.Collections.Generic;
using System.Windows;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.ViewModel;


namespace Nokia.CreativeStudio.Components.Controls
{
    public partial class RedEyeControl
    {
        public RedEyeControl()
        {
            InitializeComponent();

            SetRotationElementsAndContainers();

            // The six storyboards cover show and hide for portrait, landscape left and landscape
            // right.
            StoryboardShowPortrait = StoryboardShowRedEyeToolsOnPortrait;
            StoryboardShowLandscapeLeft = StoryboardShowRedEyeToolsOnLandscapeLeft;
            StoryboardShowLandscapeRight = StoryboardShowRedEyeToolsOnLandscapeRight;
            StoryboardHidePortrait = StoryboardHideRedEyeToolsOnPortrait;
            StoryboardHideLandscapeLeft = StoryboardHideRedEyeToolsOnLandscapeLeft;
            StoryboardHideLandscapeRight = StoryboardHideRedEyeToolsOnLandscapeRight;
            RedEyeAddBtn.Click += RedEyeAddBtn_OnClick;
            RedEyeRemoveBtn.Click += RedEyeRemoveBtn_OnClick;
            // Runs the portrait hide animation right away, so the tools start in their hidden
            // state.
            StoryboardHideRedEyeToolsOnPortrait.Begin();

            UiControlId = ToolGroupId.RedEye;
        }

        /// <summary>
        /// Puts the add button and its orientation wrapper into the RotationElements and
        /// RotationContainers lists.
        /// </summary>
        private void SetRotationElementsAndContainers()
        {
            RotationElements = new List<UIElement> { RedEyeAddBtn,
                                                     RedEyeAddBtn };


            RotationContainers = new List<UIElement> { RedEyeButtonsOrientationWrap,
                                                       RedEyeButtonsOrientationWrap };
        }


        /// <summary>
        /// Swaps to the remove button, so the next click undoes this state.
        /// </summary>
        private void RedEyeAddBtn_OnClick(object sender, RoutedEventArgs e)
        {
            RedEyeAddBtn.Visibility = Visibility.Collapsed;
            RedEyeRemoveBtn.Visibility = Visibility.Visible;
        }

        private void RedEyeRemoveBtn_OnClick(object sender, RoutedEventArgs e)
        {
            RedEyeRemoveBtn.Visibility = Visibility.Collapsed;
            RedEyeAddBtn.Visibility = Visibility.Visible;
        }
    }
}
