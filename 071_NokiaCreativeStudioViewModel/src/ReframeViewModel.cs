/*
 * Backs the reframe tool panel. The region of interest is stored in the shared context Ctx, and
 * setting it through CurrentROI raises RoiChanged only when the new region differs noticeably.
 * Activate snapshots the region so that HasROIChanged can compare against it and RevertROIChanges
 * can restore it. SetupOriginRatio seeds the aspect-ratio enum from the current image size;
 * GetNextAspectRatio then cycles that enum and ShowAspectRatioToolTip reports it.
 * GetReframingOutputSize derives a target size from the master image and the region, and
 * ReframeAsync hands the reframing itself to Ctx.
 */
using System;
using Nokia.CreativeStudio.FiltersPipeline;
using Nokia.CreativeStudio.Model;
using SinglePhotoViewerUserControl;
using Windows.Foundation;

namespace Nokia.CreativeStudio.ViewModel
{
    public class ReframeViewModel : ViewModelBase
    {
        private ToolPickerItem _rotateToolItem;
        private ToolPickerItem _reframeToolItem;
        private AspectRatio _aspectRatioEnum;
        private bool _isOriginalAspectRatioEnabled;
        /// <summary>
        /// Snapshot taken by Activate; it stays null until then, which keeps HasROIChanged false.
        /// </summary>
        private RegionOfInterest _oldROI;

        public event EventHandler RoiChanged;

        public FloatingTextViewModel FloatingTextViewModel { get; set; }

        public double AspectRatioFrac { get; set; }

        public RegionOfInterest CurrentROI
        {
            get
            {
                return Ctx.CurrentRegionOfInterest;
            }

            set
            {
                // The comparison runs before the assignment, so RoiChanged fires only when the
                // stored region moves beyond AlmostEquals' tolerance.
                bool hasChanged = !Ctx.CurrentRegionOfInterest.AlmostEquals(value);
                Ctx.CurrentRegionOfInterest = value;
                if (hasChanged && RoiChanged != null)
                {
                    RoiChanged(this, new EventArgs());
                }
            }
        }

        public bool HasROIChanged
        {
            get
            {
                return _oldROI != null && !_oldROI.AlmostEquals(CurrentROI);
            }
        }

        public ToolPickerItem RotateToolItem
        {
            get
            {
                return _rotateToolItem;
            }

            set
            {
                _rotateToolItem = value;
                OnPropertyChanged("RotateToolItem");
            }
        }

        public ToolPickerItem ReframeToolItem
        {
            get
            {
                return _reframeToolItem;
            }

            set
            {
                _reframeToolItem = value;
                OnPropertyChanged("ReframeToolItem");
            }
        }

        public void Activate()
        {
            _oldROI = CurrentROI;
        }

        public void InitToolPanelItems()
        {
            var dict = ItemsViewModelsFactory.CreateToolItemsDictionary<ToolPickerItem>(ItemsConfiguration.ToolsSet[ToolGroupId.Reframe]);
            ReframeToolItem = dict[ToolId.RatioTool];
            RotateToolItem = dict[ToolId.RotateTool];
        }

        public void ShowAspectRatioToolTip()
        {
            // Reads the enum as last set, so it reflects the most recent SetupOriginRatio,
            // GetNextAspectRatio or RevertAspectRatio call.
            FloatingTextViewModel.SelectedToolName = AspectRatioHelper.GetAspectRatioToolTip(_aspectRatioEnum);
        }

        public double GetNextAspectRatio()
        {
            // Steps to the next enum member. The original ratio (AspectRatioCustom) is offered only
            // when the image started at it; when it is not allowed, or past the last member, the
            // cycle wraps back to 16:9.
            _aspectRatioEnum += 1;
            if ((_aspectRatioEnum == AspectRatio.AspectRatioCustom && !_isOriginalAspectRatioEnabled) || _aspectRatioEnum > AspectRatio.AspectRatioCustom)
            {
                _aspectRatioEnum = AspectRatio.AspectRatio16x9;
            }

            // The returned ratio comes from the enum together with the master photo's orientation
            // and size, not from the current image size.
            return AspectRatioHelper.GetAspectRatioDependingOnOrientation(_aspectRatioEnum, Ctx.Photo.MasterOrientation, Ctx.Photo.MasterImageSize);
        }

        public void RevertAspectRatio()
        {
            // Steps back one member without the wrap or original-ratio checks that
            // GetNextAspectRatio applies.
            _aspectRatioEnum -= 1;
        }

        public void SetupOriginRatio()
        {
            // Uses the current image size, not the master size that the ratio cycle and the output
            // size use.
            AspectRatioFrac = AspectRatioHelper.GetAspectRatioNum(Ctx.Photo.ImageSize);
            // When the current image size maps to the original ratio (AspectRatioCustom), that entry is enabled in the
            // cycle; the flag is never cleared here.
            _aspectRatioEnum = AspectRatioHelper.GetAspectRatio(Ctx.Photo.ImageSize);
            if (_aspectRatioEnum == AspectRatio.AspectRatioCustom)
            {
                _isOriginalAspectRatioEnabled = true;
            }
        }

        public Size GetReframingOutputSize()
        {
            // The region's ratio relative to the master image and the size needed to cover it at
            // master resolution both feed Get5MpxSize, which picks the returned size.
            var roi1Ratio = AspectRatioHelper.GetAspectRatio(Ctx.Photo.MasterImageSize, CurrentROI.Size);
            var newSizeNeededForRoi1 = AspectRatioHelper.TransformImageSizeByRoi(Ctx.Photo.MasterImageSize, CurrentROI.Size);

            return AspectRatioHelper.Get5MpxSize(Ctx.Photo.MasterImageSize, roi1Ratio, newSizeNeededForRoi1);
        }

        public void UpdateImageDataAndRoi(byte[] imageData, Size newSize)
        {
            // Only the photo's data and size are replaced; CurrentROI is left unchanged.
            Ctx.Photo.ImageData = imageData;
            Ctx.Photo.ImageSize = newSize;
        }

        public void RevertROIChanges()
        {
            // Goes through the setter, so RoiChanged fires when the restored region differs from
            // the current one.
            CurrentROI = _oldROI;
        }

        public System.Threading.Tasks.Task ReframeAsync()
        {
            return Ctx.DoReframingAsync();
        }

        public void OnRotate90(string itemName)
        {
            FloatingTextViewModel.SelectedToolName = itemName;
        }
    }
}
