/*
 * Reframing tool panel that links a reframe view model to a single-photo viewer, which draws the
 * photo and reports the user's region of interest. ActivateSpvModule must run first: it creates
 * the viewer, subscribes to its ROI events and loads the photo. Each ROI change is copied into the
 * view model, and ProcessReframingAsync later renders that ROI into a new image buffer. The rotate
 * and ratio buttons change the viewer first and update the view model only if the viewer accepts
 * the change. DeInitSPV undoes the subscription and releases the drawing surface.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.Model.Contracts;
using Nokia.CreativeStudio.ViewModel;
using Windows.Foundation;
using Microsoft.Xna.Framework.GamerServices;
using SinglePhotoViewerUserControl;

namespace Nokia.CreativeStudio.Components.Controls
{
    public partial class ReframeToolsControl : RotatingControlBase
    {
        /// <summary>
        /// Null until ActivateSpvModule runs; ProcessReframingAsync, OnOrientationChanged and
        /// DeInitSPV skip their viewer work while it is null.
        /// </summary>
        private SinglePhotoViewerUserControl.SinglePhotoViewerUserControl m_spvControl;

        public ReframeViewModel ReframeViewModel { get; set; }

        public FloatingTextViewModel FloatingTextViewModel { get; set; }

        public bool RoiChanged
        {
            get
            {
                return ReframeViewModel.HasROIChanged;
            }
        }

        public ReframeToolsControl()
        {
            InitializeComponent();

            // ReframeViewModel has no initializer and nothing can set it before the constructor
            // ends, so this assigns null; OnLoaded assigns it again once the property has been
            // set.
            DataContext = ReframeViewModel;

            SetRotationElementsAndContainers();

            Loaded += OnLoaded;

            StoryboardShowPortrait = StoryboardShowReframeToolsOnPortrait;
            StoryboardShowLandscapeLeft = StoryboardShowReframeToolsOnLandscapeLeft;
            StoryboardShowLandscapeRight = StoryboardShowReframeToolsOnLandscapeRight;

            StoryboardHidePortrait = StoryboardHideReframeToolsOnPortrait;
            StoryboardHideLandscapeLeft = StoryboardHideReframeToolsOnLandscapeLeft;
            StoryboardHideLandscapeRight = StoryboardHideReframeToolsOnLandscapeRight;

            // Starting the portrait hide storyboard here makes the panel begin hidden.
            StoryboardHideReframeToolsOnPortrait.Begin();

            UiControlId = ToolGroupId.Reframe;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (DataContext == null)
            {
                DataContext = ReframeViewModel;
            }
        }

        /// <summary>
        /// Gets reframe and shows ROI in spv control
        /// </summary>
        public async Task ProcessReframingAsync(CancellationToken cancellationToken)
        {
            // Returns without doing anything if the viewer was never activated.
            if (m_spvControl != null)
            {
                // Interaction stays disabled after this method returns; nothing here turns it back
                // on.
                m_spvControl.SetInteractionEnabled(false);

                if (ReframeViewModel.HasROIChanged)
                {
                    var reframedSize = ReframeViewModel.GetReframingOutputSize();
                    // Renders the current ROI at the view model's output size; the result replaces
                    // the image data only if the call wasn't cancelled and returned a buffer.
                    var buffer = await m_spvControl.SaveAsync(ReframeViewModel.CurrentROI, reframedSize, 0.2f);

                    if (cancellationToken.IsCancellationRequested == false && buffer != null)
                    {
                        ReframeViewModel.UpdateImageDataAndRoi(buffer.ToArray(), reframedSize);
                    }
                    else
                    {
                        // A cancelled or failed save rolls the ROI back, so the view model never
                        // keeps an ROI without the matching image data.
                        RevertROIChanges();
                    }
                }
            }
        }

        /// <summary>
        /// function to release spv control' resources while navigating off the page completely
        /// </summary>
        public void DeInitSPV()
        {
            if (m_spvControl != null)
            {
                // Unsubscribing first stops ROI events from reaching the view model while the
                // surface is torn down.
                m_spvControl.RegionOfInterestChanged -= OnRegionOfInterestChanged;
                m_spvControl.DeInitDrawingSurface();
                m_spvControl.Grid = null;
            }
        }

        public void RevertROIChanges()
        {
            ReframeViewModel.RevertROIChanges();
        }

        public override void OnOrientationChanged(PageOrientation pageOrientation)
        {
            // Stored even when no viewer exists yet, because ActivateSpvModule reads this value to
            // set the orientation of a new viewer.
            ReframeViewModel.AppPageOrientation = pageOrientation;
            if (m_spvControl != null)
            {
                m_spvControl.SetOrientation(pageOrientation);
            }
            base.OnOrientationChanged(pageOrientation);
        }

        public void ActivateSpvModule(DrawingSurfaceBackgroundGrid drawingSurfaceBackground)
        {
            // Each call builds a new viewer and subscribes again; DeInitSPV only detaches the
            // viewer held in this field.
            m_spvControl = new SinglePhotoViewerUserControl.SinglePhotoViewerUserControl(false);
            m_spvControl.RegionOfInterestChanged += OnRegionOfInterestChanged;
            m_spvControl.SetOrientation(ReframeViewModel.AppPageOrientation);
            // The viewer draws onto the background grid but doesn't take hit tests itself.
            m_spvControl.IsHitTestVisible = false;
            m_spvControl.Grid = drawingSurfaceBackground;
            m_spvControl.Locale = CultureInfo.CurrentUICulture;
            m_spvControl.ContinuousRendering = true;
            // Loads the master image buffer at best quality, starting from the view model's
            // current ROI.
            m_spvControl.SetContent(ReframeViewModel.Ctx.Photo.GetPathWithJpgExtension(ReframeViewModel.Ctx.Photo.ImageName), ReframeViewModel.Ctx.Photo.MasterImageBuffer, ReframeViewModel.CurrentROI, ReframeViewModel.Ctx.Photo.BestQualityImageSize, false, 0, 50334228, false, null);
            ReframeViewModel.Activate();
        }

        private void OnRegionOfInterestChanged(object sender, RegionOfInterestChangedEventArgs e)
        {
            ReframeViewModel.CurrentROI = e.RegionOfInterest;
        }

        public void SetupOriginRatio()
        {
            ReframeViewModel.SetupOriginRatio();
        }

        public Task ReframeAsync()
        {
            return ReframeViewModel.ReframeAsync();
        }

        private void ToggleBtn_Checked(object sender, RoutedEventArgs e)
        {
            IconToggleButton senderToggleBtn = sender as IconToggleButton;

            // The Tag is type-checked, but the button tags below are cast with as and used without
            // a null check, so both must be IPickerItem.
            if (senderToggleBtn != null && senderToggleBtn.Tag != null && senderToggleBtn.Tag is IPickerItem)
            {
                IPickerItem senderPickerItem = senderToggleBtn.Tag as IPickerItem;
                IPickerItem btnRotateTag = RotateBtn.Tag as IPickerItem;
                IPickerItem btnReframTag = ReframeBtn.Tag as IPickerItem;

                // btnRotateTag holds RotateBtn's tag and btnReframTag holds ReframeBtn's tag, so
                // each check unchecks a button only when the sender is not it.
                if (senderPickerItem.Id != btnRotateTag.Id)
                    RotateBtn.IsChecked = false;

                // Example: checking RotateBtn leaves RotateBtn checked, because its id equals its
                // own tag's id, and unchecks ReframeBtn. At most one of the two stays checked.
                if (senderPickerItem.Id != btnReframTag.Id)
                    ReframeBtn.IsChecked = false;
            }
        }

        private void ToggleBtn_Clicked(object sender, RoutedEventArgs e)
        {
            IconToggleButton senderToggleBtn = sender as IconToggleButton;
            // Relies on ActivateSpvModule having run, since m_spvControl is used here without a
            // null check.
            IPickerItem senderPickerItem = senderToggleBtn.Tag as IPickerItem;

            if (senderPickerItem.Id == ToolId.RotateTool)
            {
                // The view model hears about the rotation only if the viewer performed it.
                if (m_spvControl.RotateNext90())
                    ReframeViewModel.OnRotate90(senderPickerItem.ItemName);
            }
            else if (senderPickerItem.Id == ToolId.RatioTool)
            {
                // The next ratio is proposed before the viewer accepts it; if SetCropAspect
                // returns false, RevertAspectRatio is called instead of committing it.
                double newAR = ReframeViewModel.GetNextAspectRatio();

                if (m_spvControl.SetCropAspect((float)newAR))
                {
                    ReframeViewModel.AspectRatioFrac = newAR;
                    ReframeViewModel.ShowAspectRatioToolTip();
                }
                else
                {
                    ReframeViewModel.RevertAspectRatio();
                }
            }
        }

        private void SetRotationElementsAndContainers()
        {
            // The elements and their wrapper containers are listed in the same order, so each
            // button's wrapper sits at the same index.
            RotationElements = new List<UIElement>() { ReframeBtn, RotateBtn };
            RotationContainers = new List<UIElement>() { ReframeBtnOrientationWrap, RotateBtnOrientationWrap };
        }
    }
}
