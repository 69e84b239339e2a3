/*
 * Runs the depth-of-field editing screen. It keeps the enabled and checked state of the view's
 * buttons, passes blur mode and blur level changes to both FiltersPipeline.DofEffect and
 * Ctx.ImageAdjust.DofEffect, and lets the user paint into the effect's editing mask bitmap. The
 * usual order is InitToolPanelItems, then InitializeAsync, then CreateEffectWithSegmentationAsync
 * with the user's scribbles. After that, mask editing runs as ActivateMaskEditing, repeated
 * EditMask calls, and CloseMaskEditing. Pipeline work sets IsBusyViewModel to busy first; only
 * CreateEffectWithSegmentationAsync clears busy in this class. The Add tool paints _maskColor and
 * the Erase tool paints EraserColor; UpdateMaskData reads the mask back using _maskColor.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Nokia.CreativeStudio.FiltersPipeline;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.Model.Contracts;
using Nokia.CreativeStudio.L10n.Resx;

namespace Nokia.CreativeStudio.ViewModel
{
    /// <summary>
    /// The checked buttons form two exclusive pairs, Focus/Blur and Add/Erase. Setting one button
    /// of a pair to true clears the other, but setting it to false leaves the other as it was, so
    /// both can end up false.
    /// </summary>
    public class DepthOfFieldViewModel : ViewModelBase
    {
        /// <summary>
        /// Pixel value the erase tool writes into EditingMask, where the add tool writes _maskColor
        /// instead.
        /// </summary>
        private const int EraserColor = 0xFFFFFF; // foreground eraser
        private const double DefaultErasingRadiusOnScreen = 10.238559;

        /// <summary>
        /// Reads the two scribble colors from application resources and copies each channel into a
        /// Windows.UI.Color. The cast throws if a resource is missing or is not a Color.
        /// InitializeAsync passes these colors to InitializeSegmenters, and every new effect
        /// receives them as its Foreground and Background.
        /// </summary>
        public DepthOfFieldViewModel()
        {
            // this sets up the data model part of the DepthOfField feature 
            System.Windows.Media.Color bgColor = (System.Windows.Media.Color)Application.Current.Resources[UiResources.DepthOfFieldBackgroundScribbleColor];
            _dofDrawingBackgroundColor = new Windows.UI.Color() { A = bgColor.A, R = bgColor.R, G = bgColor.G, B = bgColor.B };

            System.Windows.Media.Color fgColor = (System.Windows.Media.Color)Application.Current.Resources[UiResources.DepthOfFieldForegroundScribbleColor];
            _dofDrawingForegroundColor = new Windows.UI.Color() { A = fgColor.A, R = fgColor.R, G = fgColor.G, B = fgColor.B };
        }

        /// <summary>
        /// Reads the pipeline's current effect on every access, so it can return null. HasMask
        /// checks for that, but most other members dereference it directly and need an effect to
        /// exist.
        /// </summary>
        private DepthOfFieldEffectInfo DofEffect
        {
            get { return FiltersPipeline.DofEffect; }
        }

        public ToolId CurrentToolId
        {
            get { return _currentToolID; }
        }

        /// <summary>
        /// Does nothing when the tool is already current. Choosing Blur, Focus, Add or Erase sets
        /// only that tool's own button; the exclusive setters then clear its partner. Edit,
        /// Undefined or any other id clears all four buttons. For example, a switch from Add to
        /// Blur leaves AddButtonChecked true until one of those ids is set.
        /// </summary>
        public void SetCurrentToolId(ToolId value, bool  suppressShowToolName = false)
        {
            if (_currentToolID != value)
            {
                _currentToolID = value;

                switch (_currentToolID)
                {
                    case ToolId.DepthOfFieldBlurTool:
                        BlurButtonChecked = true;
                        break;
                    case ToolId.DepthOfFieldFocusTool:
                        FocusButtonChecked = true;
                        break;
                    case ToolId.DepthOfFieldEditTool:
                        FocusButtonChecked = false;
                        BlurButtonChecked = false;
                        AddButtonChecked = false;
                        EraseButtonChecked = false;
                        break;
                    case ToolId.DepthOfFieldAddBlurMaskTool:
                        AddButtonChecked = true;
                        break;
                    case ToolId.DepthOfFieldEraseBlurMaskTool:
                        EraseButtonChecked = true;
                        break;
                    default:
                        BlurButtonChecked = false;
                        FocusButtonChecked = false;
                        AddButtonChecked = false;
                        EraseButtonChecked = false;
                        break;
                }

                // Undefined is skipped so that resetting the tool, as CloseMaskEditing and
                // Deactivate do, shows no tool name.
                if (!suppressShowToolName)
                {
                    if (_currentToolID != ToolId.Undefined)
                        ShowToolName(_currentToolID);
                }
            }
        }

        public DofBlurMode DofBlurMode
        {
            get
            {
                return _blurMode;
            }
            set
            {
                // The new mode goes to the local field and to both effect objects, so they agree
                // whether or not they are the same instance. InitializeAsync sets _blurMode
                // directly, which avoids this write-back.
                if (_blurMode != value)
                {
                    _blurMode = value;
                    Ctx.ImageAdjust.DofEffect.BlurMode = value;
                    FiltersPipeline.DofEffect.BlurMode = value;
                }
            }
        }

        public ISliderToolItem DofSliderItem
        {
            get
            {
                return _dofSliderItem;
            }
            set
            {
                _dofSliderItem = value;
                OnPropertyChanged("DofSliderItem");
            }
        }

        public FloatingTextViewModel FloatingTextViewModel { get; set; }

        public IsBusyViewModel IsBusyViewModel { get; set; }

        public bool IsMaskEditingActive { get; private set; }

        /// <summary>
        /// BlurButtonEnabled follows this flag only when the flag changes; assigning the value it
        /// already has leaves the button state as it is.
        /// </summary>
        public bool IsFocusAdded
        {
            get
            {
                return _focusAdded;
            }
            set
            {
                if (_focusAdded != value)
                {
                    _focusAdded = value;
                    if (_focusAdded)
                    {
                        // enable the blur function
                        BlurButtonEnabled = true;
                    }
                    else
                    {
                        // disable the blur function
                        BlurButtonEnabled = false;
                    }
                }
            }
        }

        public bool IsBlurAdded { get; set; }

        public bool FocusButtonEnabled
        {
            get
            {
                return _focusButtonEnabled;
            }
            set
            {
                _focusButtonEnabled = value;
                OnPropertyChanged("FocusButtonEnabled");
            }
        }

        public bool FocusButtonChecked
        {
            get
            {
                return _focusButtonChecked;
            }
            set
            {
                // Turning Focus on clears the Blur field directly, not through its setter, and
                // raises its notification. This keeps the Blur setter from clearing Focus in turn.
                if (_focusButtonChecked != value)
                {
                    _focusButtonChecked = value;
                    if (_focusButtonChecked)
                    {
                        _blurButtonChecked = false;
                        OnPropertyChanged("BlurButtonChecked");
                    }
                    OnPropertyChanged("FocusButtonChecked");
                }
            }
        }

        public bool BlurButtonEnabled
        {
            get
            {
                return _blurButtonEnabled;
            }
            set
            {
                _blurButtonEnabled = value;
                OnPropertyChanged("BlurButtonEnabled");
            }
        }

        public bool BlurButtonChecked
        {
            get
            {
                return _blurButtonChecked;
            }
            set
            {
                // Mirror image of FocusButtonChecked: turning Blur on clears Focus without running
                // the Focus setter.
                if (_blurButtonChecked != value)
                {
                    _blurButtonChecked = value;
                    if (_blurButtonChecked)
                    {
                        _focusButtonChecked = false;
                        OnPropertyChanged("FocusButtonChecked");
                    }
                    OnPropertyChanged("BlurButtonChecked");
                }
            }
        }

        public bool EditButtonEnabled
        {
            get
            {
                return _editToolEnabled;
            }
            set
            {
                _editToolEnabled = value;
                OnPropertyChanged("EditButtonEnabled");
            }
        }

        public bool BlurModeButtonEnabled
        {
            get
            {
                return _blurModeButtonEnabled;
            }
            set
            {
                _blurModeButtonEnabled = value;
                OnPropertyChanged("BlurModeButtonEnabled");
            }
        }

        public bool AddButtonChecked
        {
            get
            {
                return _addButtonChecked;
            }
            set
            {
                // Turning Add on clears Erase through its field and raises a notification for it;
                // turning Add off leaves Erase untouched.
                if (_addButtonChecked != value)
                {
                    _addButtonChecked = value;
                    if (_addButtonChecked)
                    {
                        _eraseButtonChecked = false;
                        OnPropertyChanged("EraseButtonChecked");
                    }
                    OnPropertyChanged("AddButtonChecked");
                }
            }
        }

        public bool EraseButtonChecked
        {
            get
            {
                return _eraseButtonChecked;
            }
            set
            {
                // Mirror image of AddButtonChecked, so at most one of Add and Erase is checked
                // after a true assignment.
                if (_eraseButtonChecked != value)
                {
                    _eraseButtonChecked = value;
                    if (_eraseButtonChecked)
                    {
                        _addButtonChecked = false;
                        OnPropertyChanged("AddButtonChecked");
                    }
                    OnPropertyChanged("EraseButtonChecked");
                }
            }
        }

        public bool IsBlurModeManual
        {
            get
            {
                return DofBlurMode == DofBlurMode.Manual;
            }
        }

        public double OutputWidth
        {
            get
            {
                return FiltersPipeline.OutputWidth;
            }
        }

        public double OutputHeight
        {
            get
            {
                return FiltersPipeline.OutputHeight;
            }
        }

        /// <summary>
        /// False when the pipeline has no effect yet, so callers can test for a mask before
        /// DofEffect is used.
        /// </summary>
        public bool HasMask
        {
            get
            {
                return DofEffect != null && DofEffect.HasMask;
            }
        }

        /// <summary>
        /// Write-only pass-through; the floating text view model holds the actual flag.
        /// </summary>
        public bool ShowSliderValue
        {
            set
            {
                FloatingTextViewModel.ShowSliderValue = value;
            }
        }
        
        public bool IsBusy
        {
            get
            {
                return IsBusyViewModel.IsBusy;
            }
        }
        
        /// <summary>
        /// Maps the view model's blur mode one-to-one onto BlurMode; any value other than Off,
        /// Default or Manual throws.
        /// </summary>
        public BlurMode GetDofBlurMode()
        {
            switch (DofBlurMode)
            {
                case DofBlurMode.Off:
                    return BlurMode.Off;
                case DofBlurMode.Default:
                    return BlurMode.Default;
                case DofBlurMode.Manual:
                    return BlurMode.Manual;
                default:
                    throw new NotImplementedException("unknown BlurMode");
            }
        }

        /// <summary>
        /// With a mask, Edit and BlurMode are enabled, and Focus and Blur stay enabled only while
        /// the segmentation mask has not been hand-edited. Without a mask, this enables Blur,
        /// unlike InitializeButtonsState, which disables Blur and selects the Focus tool.
        /// </summary>
        public void RefreshButtonState()
        {
            // update ui button properties according to current context
            if (HasMask)
            {
                EditButtonEnabled = true;
                BlurModeButtonEnabled = true;

                if (FiltersPipeline.DofEffect.IsModifiedSegmentationMask)
                {
                    FocusButtonEnabled = false;
                    BlurButtonEnabled = false;
                }
                else
                {
                    FocusButtonEnabled = true;
                    BlurButtonEnabled = true;
                }
            }
            else
            {
                FocusButtonEnabled = true;
                BlurButtonEnabled = true;
                EditButtonEnabled = false;
                BlurModeButtonEnabled = false;
            }
        }


        /// <summary>
        /// The order matters. Edited pixels are written back and the mask is flagged as modified
        /// before RefreshBlur re-enables the effect, and before RefreshButtonState reads that flag
        /// to disable Focus and Blur. With false, the painted pixels are not copied into the
        /// segmentation mask, but EditingMask itself keeps them.
        /// </summary>
        public void CloseMaskEditing(bool updateEditMask)
        {
            if (updateEditMask)
            {
                UpdateMaskData();
                FiltersPipeline.DofEffect.IsModifiedSegmentationMask = true;
            }

            RefreshBlur();
            RefreshButtonState();
            SetCurrentToolId(ToolId.Undefined);
            IsMaskEditingActive = false;
        }
        /// <summary>
        /// Turns the blur off only on the pipeline effect and leaves _blurMode unchanged, so
        /// RefreshBlur in CloseMaskEditing can restore the earlier mode.
        /// </summary>
        public void ActivateMaskEditing()
        {
            DisableBlur();
            IsMaskEditingActive = true;
        }

        /// <summary>
        /// Cancellation is checked only after the segmenters are initialized. A stored BlurLevel of
        /// 0 keeps the slider's current value. DofSliderItem must already exist, so
        /// InitToolPanelItems has to run first. InitializeMaskColor sets _maskColor, which is 0
        /// until then and is needed before any mask is generated or painted.
        /// </summary>
        public async Task InitializeAsync(CancellationToken token)
        {
            await FiltersPipeline.InitializeSegmenters(_dofDrawingForegroundColor, _dofDrawingBackgroundColor);
            token.ThrowIfCancellationRequested();

            _blurMode = Ctx.ImageAdjust.DofEffect.BlurMode;
            if (Ctx.ImageAdjust.DofEffect.BlurLevel != 0)
            {
                DofSliderItem.SliderValue = Ctx.ImageAdjust.DofEffect.BlurLevel;
            }

            InitializeButtonsState();
            CalculateBrushSize();
            InitializeMaskColor();
        }

        /// <summary>
        /// Creates the editing mask lazily from the effect and caches it on the effect. Reset
        /// clears the cached mask, so the next call regenerates it.
        /// </summary>
        public WriteableBitmap GetEditingMask()
        {
            if (DofEffect.EditingMask == null)
            {
                DofEffect.EditingMask = ImageProcessing.GenerateEditingMask(DofEffect, _maskColor);
            }

            return DofEffect.EditingMask;
        }

        /// <summary>
        /// Passes the effect and _maskColor to ImageProcessing, which updates the segmentation mask
        /// from the edited bitmap. CloseMaskEditing calls this only when the edits are kept.
        /// </summary>
        public void UpdateMaskData()
        {
            ImageProcessing.UpdateSegmentationMask(DofEffect, _maskColor);
        }

        /// <summary>
        /// Reset runs first because it still uses DofEffect. Busy is switched on here and is not
        /// cleared in this method. The segmenter is then disposed and the effect is removed from
        /// pipeline processing.
        /// </summary>
        public void Deactivate()
        {
            Reset();
            SetCurrentToolId(ToolId.Undefined);

            IsBusyViewModel.IsBusyMode = IsBusyMode.BusyUntilProsessingReady;
            IsBusyViewModel.IsBusy = true;
            FiltersPipeline.DisposeSegmenter();
            FiltersPipeline.SetDepthOfFieldEffectToPipelineProcessing(false);
        }

        /// <summary>
        /// Clears scribbles and the editing mask on both the pipeline effect and the context
        /// effect, since they may be separate objects. IsFocusAdded = false also disables Blur, and
        /// InitializeButtonsState then recomputes every button.
        /// </summary>
        public void Reset()
        {
            // Reset scribble
            DofEffect.Scribbles = null;
            DofEffect.EditingMask = null;

            Ctx.ImageAdjust.DofEffect.Scribbles = null;
            Ctx.ImageAdjust.DofEffect.EditingMask = null;

            IsFocusAdded = false;
            IsBlurAdded = false;
            IsMaskEditingActive = false;

            DofSliderItem.ResetSliderValueToDefault();
            InitializeButtonsState();
        }

        /// <summary>
        /// Builds the tool lookup that ShowToolName indexes and the slider item that
        /// InitializeAsync, Reset and the blur methods use. Both stay null until this runs.
        /// </summary>
        public void InitToolPanelItems()
        {
            _dofTools = ItemsViewModelsFactory.CreateToolItemsDictionary<ToolPickerItem>(ItemsConfiguration.ToolsSet[ToolGroupId.DepthOfField]);
            DofSliderItem = ItemsViewModelsFactory.CreateToolItem<ISliderToolItem>(ToolId.DepthOfFieldSliderItem) as ISliderToolItem;
        }

        /// <summary>
        /// Turns busy on and disables Focus and Blur while segmentation runs. A blur mode of Off is
        /// promoted to Default so that the new effect blurs. The slider value is truncated to uint,
        /// so for example 12.7 becomes 12.
        /// </summary>
        public async Task<bool> CreateEffectWithSegmentationAsync(WriteableBitmap scribbles)
        {
            IsBusyViewModel.TopScreenIndicatorIsVisible = true;
            IsBusyViewModel.IsBusyMode = IsBusyMode.BusyUntilProsessingReady;
            IsBusyViewModel.IsBusy = true;

            var success = true;
            FocusButtonEnabled = false;
            BlurButtonEnabled = false;
            if (DofBlurMode == DofBlurMode.Off)
            {
                DofBlurMode = DofBlurMode.Default;
            }
            var dofEffect = new DepthOfFieldEffectInfo
            {
                BlurMode = DofBlurMode,
                Foreground = _dofDrawingForegroundColor,
                Background = _dofDrawingBackgroundColor,
                Scribbles = scribbles,
                BlurLevel = (uint)DofSliderItem.SliderValue
            };

            // Any exception from segmentation or mask generation makes the method return false. In
            // both cases busy is then cleared, and Focus and Blur are re-enabled, overriding
            // whatever RefreshButtonState chose.
            try
            {
                await FiltersPipeline.CreateDepthOfFieldEffectWithSegmentationAsync(dofEffect);
                // Generates the editing mask from the pipeline's current effect right after
                // segmentation, then stores that effect on Ctx.ImageAdjust.
                DofEffect.EditingMask = ImageProcessing.GenerateEditingMask(DofEffect, _maskColor);
                Ctx.ImageAdjust.DofEffect = FiltersPipeline.DofEffect;
                RefreshButtonState();
            }
            catch (Exception)
            {
                success = false;
            }

            IsBusyViewModel.IsBusy = false;
            FocusButtonEnabled = true;
            BlurButtonEnabled = true;
            
            return success;
        }

        /// <summary>
        /// The bounds come from the slider item and are inclusive. Busy is set on but not cleared
        /// in this method; the pipeline update follows, and then the context takes the pipeline's
        /// effect.
        /// </summary>
        public void UpdateBlurLevel(double blurLevel)
        {
            if (blurLevel < DofSliderItem.MinValue || blurLevel > DofSliderItem.MaxValue)
            {
                throw new ArgumentOutOfRangeException("blurLevel", "Value must be between 1-255");
            }

            IsBusyViewModel.TopScreenIndicatorIsVisible = true;
            IsBusyViewModel.IsBusyMode = IsBusyMode.BusyUntilProsessingReady;
            IsBusyViewModel.IsBusy = true;
            FiltersPipeline.UpdateDepthOfFieldEffectBlurLevel(blurLevel);
            Ctx.ImageAdjust.DofEffect = FiltersPipeline.DofEffect;
        }
        
        /// <summary>
        /// Copies DofBlurMode back onto the pipeline effect, which undoes the Off set by
        /// DisableBlur, then re-enables the effect in pipeline processing. Busy is left on.
        /// </summary>
        public void RefreshBlur()
        {
            IsBusyViewModel.TopScreenIndicatorIsVisible = true;
            IsBusyViewModel.IsBusyMode = IsBusyMode.BusyUntilProsessingReady;
            IsBusyViewModel.IsBusy = true;
            DofEffect.BlurMode = DofBlurMode;
            Ctx.ImageAdjust.DofEffect = FiltersPipeline.DofEffect;

            FiltersPipeline.SetDepthOfFieldEffectToPipelineProcessing(true);
        }

        /// <summary>
        /// Works only while the Add or Erase tool is active. Both points are scaled from control to
        /// mask pixels; for example, (100,75) on a 400x300 control over a 1600x1200 mask becomes
        /// (400,300). A disk is always drawn at the new point. The connecting band is drawn only
        /// when the previous point lies inside the mask. Invalidate then makes the bitmap redraw
        /// the changed pixels.
        /// </summary>
        public void EditMask(Point newPoint, Point previousPoint, double controlWidth, double controlHeight)
        {
            if (CurrentToolId == ToolId.DepthOfFieldAddBlurMaskTool || CurrentToolId == ToolId.DepthOfFieldEraseBlurMaskTool)
            {
                Point convertedNewPoint = CalculatePoint(newPoint, controlWidth, controlHeight);
                Point convertedPreviousPoint = CalculatePoint(previousPoint, controlWidth, controlHeight);
                
                DrawAroundPoint(convertedNewPoint, _brushSize, (int)DofEffect.MaskWidth, (int)DofEffect.MaskHeight);
                if (convertedPreviousPoint.X >= 0 && convertedPreviousPoint.X < DofEffect.MaskWidth && convertedPreviousPoint.Y >= 0 && convertedPreviousPoint.Y < DofEffect.MaskHeight)
                {
                    DrawBetweenPoints(convertedNewPoint, convertedPreviousPoint);
                }

                DofEffect.EditingMask.Invalidate();
            }
        }

        /// <summary>
        /// Cycles the mode Off → Default → Manual → Off. Default applies the configured slider
        /// value from ItemsConfiguration, Manual applies the slider's current value, and Off only
        /// refreshes the pipeline with blur off.
        /// </summary>
        public void SetToNextBlurMode()
        {
            switch (DofBlurMode)
            {
                case DofBlurMode.Off:
                    DofBlurMode = DofBlurMode.Default;
                    FloatingTextViewModel.SelectedToolName = AppResources.NLNokiaCreativeStudioBlurDefaultText;

                    var item = ItemsConfiguration.ToolItemStore[ToolId.DepthOfFieldSliderItem] as SliderItemConfiguration;
                	UpdateBlurLevel(item.SliderValue);
                    break;
                case DofBlurMode.Default:
                    DofBlurMode = DofBlurMode.Manual;
                    FloatingTextViewModel.SelectedToolName = AppResources.NLNokiaCreativeStudioBlurManualText;

                    UpdateBlurLevel(DofSliderItem.SliderValue);
                    break;
                case DofBlurMode.Manual:
                    DofBlurMode = DofBlurMode.Off;
                    FloatingTextViewModel.SelectedToolName = AppResources.NLNokiaCreativeStudioBlurOffText;
                    
                    RefreshBlur();
                    break;
            }
        }

        public void ShowHint(string text)
        {
            FloatingTextViewModel.TitleHintText = text;
        }

        public void ShowSliderValueAsText()
        {
            FloatingTextViewModel.SliderValueText = DofSliderItem.SliderValueText;
        }

        public void ResetSliderValue()
        {
            DofSliderItem.ResetSliderValueToDefault();
        }

        public void SetIsBusyReadyCallback(Action act)
        {
            IsBusyViewModel.IsBusyReadyCallback = act;
        }

        /// <summary>
        /// Clears any hint first so that only the tool name shows. The dictionary indexer throws
        /// KeyNotFoundException for a tool id that is not in the depth-of-field tool set.
        /// </summary>
        private void ShowToolName(ToolId id)
        {
            FloatingTextViewModel.ClearTitleHintText();
            FloatingTextViewModel.SelectedToolName = _dofTools[id].ItemName;
        }

        /// <summary>
        /// Fills a band of width 2 × _brushSize around the segment from point2 to point1, joining
        /// successive disks drawn by DrawAroundPoint. The paint value is chosen the same way as in
        /// DrawAroundPoint.
        /// </summary>
        private void DrawBetweenPoints(Point point1, Point point2)
        {
            int fillColor;
            if (CurrentToolId == ToolId.DepthOfFieldAddBlurMaskTool)
            {
                fillColor = _maskColor;
            }
            else // now it's DofRemove
            {
                fillColor = EraserColor;
            }

            // Set up array data
            // unit vector (1 pixel), orthogonal vector (1 pixel wide, length = brush size)

            int x1 = (int)point1.X;
            int y1 = (int)point1.Y;
            int x2 = (int)point2.X;
            int y2 = (int)point2.Y;

            // v runs from point2 to point1, and (vOrthX, vOrthY) is v rotated by 90 degrees, so it
            // is perpendicular to the stroke.
            int vX = x1 - x2;
            int vY = y1 - y2;
            int vOrthX = -vY;
            int vOrthY = vX;

            double lenV = Math.Sqrt((float)(vX * vX + vY * vY));

            // Both points fall on the same pixel, so the disk already covers them. Returning here
            // also avoids dividing by zero.
            if (lenV == 0)
                return;

            double uVecX = vOrthX / lenV;
            double uVecY = vOrthY / lenV;

            // Unit perpendicular scaled to the brush size, giving the half-width offset of the
            // band on each side of the segment.
            double brushUVecX = _brushSize * uVecX;
            double brushUVecY = _brushSize * uVecY;

            // Calculate the rectangle's 4 corners
            double p1X = x2 + brushUVecX;
            double p1Y = y2 + brushUVecY;

            double p2X = x2 - brushUVecX;
            double p2Y = y2 - brushUVecY;

            double p3X = x1 + brushUVecX;
            double p3Y = y1 + brushUVecY;

            double p4X = x1 - brushUVecX;
            double p4Y = y1 - brushUVecY;

            // Calculate the update box
            double minX = Math.Min(p1X, Math.Min(p2X, Math.Min(p3X, p4X)));
            double minY = Math.Min(p1Y, Math.Min(p2Y, Math.Min(p3Y, p4Y)));

            double maxX = Math.Max(p1X, Math.Max(p2X, Math.Max(p3X, p4X)));
            double maxY = Math.Max(p1Y, Math.Max(p2Y, Math.Max(p3Y, p4Y)));

            int minXInt = (int)minX;
            int minYInt = (int)minY;
            int maxXInt = (int)maxX;
            int maxYInt = (int)maxY;

            if (maxXInt - maxX > 0)
                maxXInt++;
            if (maxYInt - maxY > 0)
                maxYInt++;

            // Clamps the box to the mask so that every index computed in the loops falls inside
            // the pixel array. If the box lies wholly outside, the loops do not run.
            if (minXInt < 0)
                minXInt = 0;
            if (minYInt < 0)
                minYInt = 0;
            if (maxXInt > DofEffect.MaskWidth - 1)
                maxXInt = (int)DofEffect.MaskWidth - 1;
            if (maxYInt > DofEffect.MaskHeight - 1)
                maxYInt = (int)DofEffect.MaskHeight - 1;

            // Enum pixels, any pixel whose center falls in this band belongs to the brush stroke

            double v1Length = lenV + 1;
            double v2Length = 2 * _brushSize;

            // Transform to an uniform coordination, where vector v1 is aligned with x axis,
            // and vector v2 is aligned with y axis.
            // And also move the point p2 to the origin.

            double px = p2X;
            // Corner p2 is the origin, and u is the unit vector along the stroke. In the rotated
            // frame, xx is the distance along the stroke and yy the distance across it. A pixel is
            // filled when 0 ≤ xx ≤ lenV and 0 ≤ yy ≤ 2 × brush − 1. Example: point1 (10,0), point2
            // (0,0), brush 3 gives origin (0,−3) and u (1,0); pixel (5,1) has xx 5 and yy 4 and is
            // filled, while pixel (5,3) has yy 6 and is not.
            double py = p2Y;
            double uX = vX / lenV;
            double uY = vY / lenV;

            for (int yiter = minYInt; yiter <= maxYInt; yiter++)
            {
                for (int xiter = minXInt; xiter <= maxXInt; xiter++)
                {
                    // Row-major index into EditingMask.Pixels.
                    int index = yiter * (int)DofEffect.MaskWidth + xiter;

                    double tX = xiter - px;
                    double tY = yiter - py;

                    double xx = uX * tX + uY * tY;
                    double yy = -uY * tX + uX * tY;

                    if (xx >= 0 && xx <= v1Length - 1 && yy >= 0 && yy <= v2Length - 1)
                    {
                        DofEffect.EditingMask.Pixels[index] = fillColor;
                    }
                }
            }
        }

        /// <summary>
        /// Fills every pixel whose squared distance from the center is at most radius², inside a
        /// box clamped to the mask. The upper bounds maxWidth and maxHeight are exclusive.
        /// </summary>
        private void DrawAroundPoint(Point point, int radius, int maxWidth, int maxHeight)
        {
            int centerX = (int)point.X;
            int centerY = (int)point.Y;

            int minX = Math.Max(0, centerX - radius);
            int minY = Math.Max(0, centerY - radius);
            int maxX = Math.Min(maxWidth, centerX + radius);
            int maxY = Math.Min(maxHeight, centerY + radius);

            int fillColor;
            if (CurrentToolId == ToolId.DepthOfFieldAddBlurMaskTool)
            {
                fillColor = _maskColor;
            }
            else // now it's DofRemove
            {
                fillColor = EraserColor;
            }

            for (int x = minX; x < maxX; ++x)
            {
                for (int y = minY; y < maxY; ++y)
                {
                    double xx = x - centerX;
                    double yy = y - centerY;
                    if ((Math.Pow(xx, 2) + Math.Pow(yy, 2)) <= (Math.Pow(radius, 2)))
                    {
                        int index = x + y * (int)DofEffect.MaskWidth;
                        // Extra guard so that an index outside the pixel array is never written.
                        if (index <= DofEffect.EditingMask.Pixels.Length - 1 && index >= 0)
                        {
                            DofEffect.EditingMask.Pixels[index] = fillColor;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scales control coordinates to mask pixels and truncates to whole pixels. Points outside
        /// the control map outside the mask, and the drawing methods clamp or skip them.
        /// </summary>
        private Point CalculatePoint(Point point, double controlWidth, double controlHeight)
        {
            return new Point()
            {
                X = (int)(point.X / controlWidth * DofEffect.MaskWidth),
                Y = (int)(point.Y / controlHeight * DofEffect.MaskHeight)
            };
        }

        /// <summary>
        /// Changes only the pipeline effect's mode; _blurMode and the context effect keep the
        /// user's choice.
        /// </summary>
        private void DisableBlur()
        {
            DofEffect.BlurMode = DofBlurMode.Off;
            FiltersPipeline.SetDepthOfFieldEffectToPipelineProcessing(true);
        }

        /// <summary>
        /// Packs the accent color as ARGB into one int; for example, A=255, R=16, G=32, B=48 gives
        /// 0xFF102030. An alpha of 128 or more makes the int negative, but the bit pattern is what
        /// the pixels store.
        /// </summary>
        private void InitializeMaskColor()
        {
            var accentColor = (System.Windows.Media.Color)Application.Current.Resources["PhoneAccentColor"];
            _maskColor = accentColor.A << 24 | accentColor.R << 16 | accentColor.G << 8 | accentColor.B;
        }

        /// <summary>
        /// The brush size is a fraction of the longer output side. For example, a 4:3 output of
        /// 1600x1200 uses 1600 × 0.02 = 32 pixels. An aspect ratio not listed here throws.
        /// </summary>
        private void CalculateBrushSize()
        {
            var length = OutputWidth > OutputHeight ? OutputWidth : OutputHeight;

            // adjust for output aspect ratios (desired): 1:1, 4:3, 5:3, 16:9
            switch (AspectRatioHelper.GetAspectRatio(OutputWidth, OutputHeight))
            {
                case AspectRatio.AspectRatio1x1:
                case AspectRatio.AspectRatio4x3:
                case AspectRatio.AspectRatio16x9:
                    _brushSize = (int)Math.Round(length * 0.02);
                    break;
                case AspectRatio.AspectRatioCustom:
                    _brushSize = (int)Math.Round(length * 0.035);
                    break;
                case AspectRatio.AspectRatio3x2:
                    _brushSize = (int)Math.Round(length * 0.025);
                    break;
                default:
                    throw new NotImplementedException("Unknown aspect ratio");
            }
        }
      
        /// <summary>
        /// Same as RefreshButtonState when a mask exists. Without a mask, Blur is disabled and the
        /// Focus tool is selected without showing its name.
        /// </summary>
        private void InitializeButtonsState()
        {
            if (HasMask)
            {
                EditButtonEnabled = true;
                BlurModeButtonEnabled = true;

                if (FiltersPipeline.DofEffect.IsModifiedSegmentationMask)
                {
                    FocusButtonEnabled = false;
                    BlurButtonEnabled = false;
                }
                else
                {
                    FocusButtonEnabled = true;
                    BlurButtonEnabled = true;
                }
            }
            else
            {
                FocusButtonEnabled = true;
                BlurButtonEnabled = false;
                EditButtonEnabled = false;
                BlurModeButtonEnabled = false;

                SetCurrentToolId(ToolId.DepthOfFieldFocusTool, true);
            }
        }

        /// <summary>
        /// Scribble colors taken from resources in the constructor and passed unchanged to the
        /// segmenters and to each new effect.
        /// </summary>
        private readonly Windows.UI.Color _dofDrawingForegroundColor;
        private readonly Windows.UI.Color _dofDrawingBackgroundColor;

        private ISliderToolItem _dofSliderItem;
        private ToolId _currentToolID;
        private DofBlurMode _blurMode;
        private Dictionary<ToolId, ToolPickerItem> _dofTools;

        /// <summary>
        /// Serves as the disk radius in DrawAroundPoint and as the band's half-width in
        /// DrawBetweenPoints; CalculateBrushSize sets it.
        /// </summary>
        private int _brushSize;
        /// <summary>
        /// ARGB value for painted mask pixels, set by InitializeMaskColor and 0 until then.
        /// </summary>
        private int _maskColor;
        
        private bool _focusButtonEnabled;
        private bool _focusButtonChecked;
        private bool _blurButtonEnabled;
        private bool _blurButtonChecked;

        private bool _editToolEnabled;
        private bool _blurModeButtonEnabled;

        private bool _addButtonChecked;
        private bool _eraseButtonChecked;

        /// <summary>
        /// Backing field for IsFocusAdded, whose setter also drives BlurButtonEnabled.
        /// </summary>
        private bool _focusAdded;
    }
}
