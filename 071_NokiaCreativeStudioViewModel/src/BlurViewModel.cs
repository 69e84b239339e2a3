using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Nokia.CreativeStudio.L10n.Resx;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.Model.Contracts;
using Nokia.CreativeStudio.FiltersPipeline;
using Windows.Foundation;

namespace Nokia.CreativeStudio.ViewModel
{
    /// <summary>
    /// Represents blur switch on/off and parameter ViewModel.
    /// </summary>
    public class BlurViewModel : SliderViewModelBase
    {
        #region fields
        private bool _circularBlurAreaVisibility;
        private double _rectangularBlurAreaHeight;
        private double _rectangularBlurAreaWidth;
        private double _rectangularBlurAreaCanvasLeft;
        private double _rectangularBlurAreaCanvasTop;
        private double _circularBlurAreaHeight;
        private double _circularBlurAreaWidth;
        private double _circularBlurAreaCanvasLeft;
        private double _circularBlurAreaCanvasTop;
        private int _lineThickness;
        private bool _rectangularBlurAreaVisibility;
        private bool _showHintText;
        private bool _blurAreaVisibility;
        private ISliderToolItem _blurCircularTool;
        private ISliderToolItem _blurTiltTool;
        private DelegateCommand _blurSelectionCommand;

        /// <summary>
        /// Blur type
        /// </summary>
        public BlurToggle _blurState;

        /// <summary>
        /// Boolean to indicate whether blur toggle button is enabled
        /// </summary>
        private bool _blurToggleBtnEnabled;
        #endregion

        #region events
        /// <summary>
        /// Blur mode change event handler
        /// </summary>
        public event EventHandler BlurModeChanged;

        /// <summary>
        /// Blur state change event handler
        /// </summary>
        public event EventHandler BlurStateChanged;

        /// <summary>
        /// Blur toggle enable change event handler
        /// </summary>
        public event EventHandler BlurToggleEnableChanged;
        #endregion

        #region properties
        /// <summary>
        /// Gets or sets the <see cref="IsBusyViewModel"/> object.
        /// </summary>
        /// <value>Object of type <see cref="IsBusyViewModel"/></value>
        public IsBusyViewModel IsBusyViewModel
        {
            get ;
            set ;
        }

        /// <summary>
        /// Gets or sets height of circular blur area.
        /// </summary>
        public double CircularBlurAreaHeight
        {
            get
            {
                return _circularBlurAreaHeight;
            }

            set
            {
                _circularBlurAreaHeight = value;
                OnPropertyChanged("CircularBlurAreaHeight");
            }
        }

        /// <summary>
        /// Gets or sets width of circular blur area.
        /// </summary>
        public double CircularBlurAreaWidth
        {
            get
            {
                return _circularBlurAreaWidth;
            }

            set
            {
                _circularBlurAreaWidth = value;
                OnPropertyChanged("CircularBlurAreaWidth");
            }
        }

        /// <summary>
        /// Gets or sets top left corner coordinates of circular blur area.
        /// </summary>
        public double CircularBlurAreaCanvasTop
        {
            get
            {
                return _circularBlurAreaCanvasTop;
            }

            set
            {
                _circularBlurAreaCanvasTop = value;
                OnPropertyChanged("CircularBlurAreaCanvasTop");
            }
        }

        /// <summary>
        /// Gets or sets top left corner coordinates of blur area.
        /// </summary>
        public double CircularBlurAreaCanvasLeft
        {
            get
            {
                return _circularBlurAreaCanvasLeft;
            }

            set
            {
                _circularBlurAreaCanvasLeft = value;
                OnPropertyChanged("CircularBlurAreaCanvasLeft");
            }
        }

        /// <summary>
        /// Gets or sets Visibility of Blur area.
        /// </summary>
        public bool BlurAreaVisibility
        {
            // Every visibility getter reports false while no slider item is selected, whatever the
            // stored flag holds.
            get
            {
                if (_selectedSliderItem == null)
                {
                    return false;
                }

                return _blurAreaVisibility;
            }

            set
            {
                _blurAreaVisibility = value;
                OnPropertyChanged("BlurAreaVisibility");
            }
        }

        /// <summary>
        /// Gets or sets Visibility of circular blur area.
        /// </summary>
        public bool CircularBlurAreaVisibility
        {
            get
            {
                if (_selectedSliderItem == null)
                {
                    return false;
                }

                return _circularBlurAreaVisibility;
            }

            set
            {
                _circularBlurAreaVisibility = value;
                OnPropertyChanged("CircularBlurAreaVisibility");
            }
        }

        /// <summary>
        /// Gets or sets height of rectangular blur area.
        /// </summary>
        public double RectangularBlurAreaHeight
        {
            get
            {
                return _rectangularBlurAreaHeight;
            }

            set
            {
                _rectangularBlurAreaHeight = value;
                OnPropertyChanged("RectangularBlurAreaHeight");
            }
        }

        /// <summary>
        /// Gets or sets width of rectangular blur area.
        /// </summary>
        public double RectangularBlurAreaWidth
        {
            get
            {
                return _rectangularBlurAreaWidth;
            }

            set
            {
                _rectangularBlurAreaWidth = value;
                OnPropertyChanged("RectangularBlurAreaWidth");
            }
        }

        /// <summary>
        /// Gets or sets top left corner coordinates of rectangular blur area.
        /// </summary>
        public double RectangularBlurAreaCanvasTop
        {
            get
            {
                return _rectangularBlurAreaCanvasTop;
            }

            set
            {
                _rectangularBlurAreaCanvasTop = value;
                OnPropertyChanged("RectangularBlurAreaCanvasTop");
            }
        }

        /// <summary>
        /// Gets or sets top left corner coordinates of rectangular blur area.
        /// </summary>
        public double RectangularBlurAreaCanvasLeft
        {
            get
            {
                return _rectangularBlurAreaCanvasLeft;
            }

            set
            {
                _rectangularBlurAreaCanvasLeft = value;
                OnPropertyChanged("RectangularBlurAreaCanvasLeft");
            }
        }

        /// <summary>
        /// Gets or sets Visibility of rectangular blur area.
        /// </summary>
        public bool RectangularBlurAreaVisibility
        {
            get
            {
                if (_selectedSliderItem == null)
                {
                    return false;
                }

                return _rectangularBlurAreaVisibility;
            }

            set
            {
                _rectangularBlurAreaVisibility = value;
                OnPropertyChanged("RectangularBlurAreaVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the tool item for circular blur.
        /// </summary>
        public ISliderToolItem BlurCircularTool
        {
            get
            {
                return _blurCircularTool;
            }

            set
            {
                _blurCircularTool = value;
                OnPropertyChanged("BlurCircularTool");
            }
        }

        /// <summary>
        /// Gets or sets the tool item for tilt blur.
        /// </summary>
        public ISliderToolItem BlurTiltTool
        {
            get
            {
                return _blurTiltTool;
            }

            set
            {
                _blurTiltTool = value;
                OnPropertyChanged("BlurTiltTool");
            }
        }

        /// <summary>
        /// Gets or sets Blur selection of command.
        /// </summary>
        public DelegateCommand BlurSelectionCommand
        {
            get
            {
                return _blurSelectionCommand;
            }

            set
            {
                _blurSelectionCommand = value;
                OnPropertyChanged("BlurSelectionCommand");
            }
        }

        /// <summary>
        /// Gets or sets Blur toogle button enable property
        /// </summary>
        public bool BlurToggleBtnEnabled
        {
            get
            {
                return _blurToggleBtnEnabled;
            }

            // Raises BlurToggleEnableChanged rather than PropertyChanged, so bindings on this
            // property are not notified.
            set
            {
                _blurToggleBtnEnabled = value;
                OnBlurToggleEnableChanged();
            }
        }

        public BlurToggle BlurState
        {
            get
            {
                return _blurState;
            }

            set
            {
                _blurState = value;
                OnPropertyChanged("BlurState");
            }
        }

        /// <summary>
        /// Gets or sets the line thickness for the blur preview.
        /// </summary>
        /// <value>Integer with the adjustment value.</value>
        public int LineThickness
        {
            get
            {
                return _lineThickness;
            }

            set
            {
                _lineThickness = value;
                OnPropertyChanged("LineThickness");
            }
        }
        #endregion
        public BlurViewModel()
        {
            BlurSelectionCommand = new DelegateCommand(OnBlurSelectionCommand);
            // Border thickness of the on-screen area; the default tilt band uses it to push its
            // side borders off screen.
            LineThickness = 2;
        }

        /// <summary>
        /// Initialize the Blur slider tool items for blur circular and tilt item
        /// </summary>
        public void InitToolPanelItems()
        {
            // Must run before Activate, ResetSliderToolSelections and the enable methods, which
            // dereference both tools; a missing id throws from the indexer.
            Dictionary<ToolId, ISliderToolItem> blurtoolsDictionary = ItemsViewModelsFactory.CreateToolItemsDictionary<ISliderToolItem>(ItemsConfiguration.ToolsSet[ToolGroupId.Blur]);
            this.BlurCircularTool = blurtoolsDictionary[ToolId.BlurCircularTool];
            this.BlurTiltTool = blurtoolsDictionary[ToolId.BlurTiltTool];
        }

        /// <summary>
        /// Deactivate blur
        /// </summary>
        public void DeactivateBlur()
        {
            this.CircularBlurAreaVisibility = false;
            this.RectangularBlurAreaVisibility = false;
            this.BlurAreaVisibility = false;
        }

        /// <summary>
        /// Applies Blur effect
        /// </summary>
        /// <param name="toggleBlurOff">Boolean to indicate whether blur should apply off state</param>
        public void ApplyBlur(bool toggleBlurOff = false)
        {
                // The busy indicator is turned on here and is not cleared in this class; the
                // pipeline processing is expected to end it.
                IsBusyViewModel.TopScreenIndicatorIsVisible = true;

                IsBusyViewModel.IsBusyMode = IsBusyMode.BusyUntilProsessingReady;
                IsBusyViewModel.IsBusy = true;

                var blurEffectinfo = new BlurEffectInfo();
                // With no selection or when switching off, the info is left at its defaults, which
                // clears the blur in the pipeline and in the saved context.
                if (_selectedSliderItem != null && !toggleBlurOff)
                {
                    // The slider value is truncated to int, so fractional positions are dropped.
                    blurEffectinfo.BlurLevel = (int)this._selectedSliderItem.SliderValue;
                    blurEffectinfo.BlurArea = GetBlurArea();

                    // Any other tool id leaves BlurType at its default while level and area are
                    // still set.
                    switch (_selectedSliderItem.Id)
                    {
                        case ToolId.BlurCircularTool:
                            blurEffectinfo.BlurType = BlurEffectType.Circular;
                            break;

                        case ToolId.BlurTiltTool:
                            blurEffectinfo.BlurType = BlurEffectType.TiltShift;
                            break;
                    }
                }

                // Save the filter state, default filter option passed for clearing effects
                Ctx.ImageAdjust.BlurEffect = blurEffectinfo;

                FiltersPipeline.SetBlurEffect(blurEffectinfo);
        }

        /// <summary>
        /// Gets blur area based on blur size, position from and display image.
        /// </summary>
        /// <returns>Rect containing area to be blurred.</returns>
        private Rect GetBlurArea()
        {
            // Get the current image display area
            var imageDisplayRect = GetImageDisplayRect();

            // Calculate display want and original image ratio
            var displayToOriginalRatio = GetDisplayToOriginalImageRatio();

            Rect blurArea;

            // _selectedSliderItem must be set before this is called; a null selection fails on the
            // Id read.
            switch (this._selectedSliderItem.Id)
            {
                case ToolId.BlurCircularTool:
                    blurArea = new Rect(
                        (this.CircularBlurAreaCanvasLeft - imageDisplayRect.X) / displayToOriginalRatio,
                        (this.CircularBlurAreaCanvasTop - imageDisplayRect.Y) / displayToOriginalRatio,
                       this.CircularBlurAreaWidth / displayToOriginalRatio,
                       this.CircularBlurAreaHeight / displayToOriginalRatio);
                    break;

                case ToolId.BlurTiltTool:
                    blurArea = new Rect(
                        (this.RectangularBlurAreaCanvasLeft - imageDisplayRect.X) / displayToOriginalRatio,
                        (this.RectangularBlurAreaCanvasTop - imageDisplayRect.Y) / displayToOriginalRatio,
                        this.RectangularBlurAreaWidth / displayToOriginalRatio,
                        this.RectangularBlurAreaHeight / displayToOriginalRatio);
                    break;

                default:
                    throw new Exception("Unknown blur type");
            }

            return blurArea;
        }

        /// <summary>
        /// Activate blur
        /// </summary>
        public void Activate()
        {
            this._showHintText = true;

            switch (Ctx.ImageAdjust.BlurEffect.BlurType )
            {
                // blur default state
                case BlurEffectType.NoBlur:
                    this.BlurState= BlurToggle.Off;
                    // With no tool selected there is nothing to toggle, so the button is disabled.
                    if (this.BlurCircularTool.IsSelected == false && this.BlurTiltTool.IsSelected == false)
                    {
                        this.BlurToggleBtnEnabled = false;
                    }
                    else
                    {
                        this.BlurToggleBtnEnabled = true;
                    }

                    break;

                // circular blur state
                case BlurEffectType.Circular:
                    this.BlurStateManualDefaultCheck(BlurEffectType.Circular);
                    this.BlurToggleBtnEnabled = true;
                    break;

                // tilt blur state
                case BlurEffectType.TiltShift:
                    BlurStateManualDefaultCheck(BlurEffectType.TiltShift);
                    this.BlurToggleBtnEnabled = true;
                    break;
            }

            this.OnBlurStateChanged();

            // If user goes back to camera from blur state
            if (Ctx.ImageAdjust.BlurEffect.BlurType == BlurEffectType.Circular && this.BlurCircularTool.IsSelected == false)
            {
                this.BlurCircularTool.IsSelected = true;
            }

            // If user goes back to camera from blur state
            if (Ctx.ImageAdjust.BlurEffect.BlurType == BlurEffectType.TiltShift && this.BlurTiltTool.IsSelected == false)
            {
                this.BlurTiltTool.IsSelected = true;
            }

            // selected circular blur
            if (this.BlurCircularTool.IsSelected == true && this.BlurState != BlurToggle.Off)
            {
                this.EnableCircularBlurArea();
            }
            else
            {
                // selected tilt blur
                if (this.BlurTiltTool.IsSelected == true && this.BlurState != BlurToggle.Off)
                {
                    this.EnableTiltBlurArea();
                }
            }

            RaiseSliderPropertyChanges();
        }

        /// <summary>
        /// Disable circular blur
        /// </summary>
        /// <param name="toggleBlurOff">Boolean to indicate whether that the user has swtiched
        /// blur state to off from the blurdialogtemplate</param>
        public void DisableCircularBlurArea(bool toggleBlurOff = false)
        {
            if (!toggleBlurOff)
            {
                this._selectedSliderItem = null;
            }

            CircularBlurAreaVisibility = false;
            BlurAreaVisibility = false;
            ApplyBlur(toggleBlurOff);
        }

        /// <summary>
        /// Reset blur area
        /// </summary>
        public void ResetBlurArea()
        {
            #region Initialize Circular Blur Area
            CircularBlurAreaWidth = 0;
            CircularBlurAreaHeight = 0;
            CircularBlurAreaCanvasLeft = 0;
            CircularBlurAreaCanvasTop = 0;
            CircularBlurAreaVisibility = false;
            #endregion

            #region Initialize Tilt Blur Area
            RectangularBlurAreaWidth = 0;
            RectangularBlurAreaHeight = 0;
            RectangularBlurAreaCanvasLeft = 0;
            RectangularBlurAreaCanvasTop = 0;
            RectangularBlurAreaVisibility = false;
            #endregion
            BlurAreaVisibility = false;
        }

        /// <summary>
        /// Reset slider tool selection.
        /// </summary>
        public void ResetSliderToolSelections()
        {
            BlurCircularTool.IsSelected = false;
            BlurTiltTool.IsSelected = false;
        }

        /// <summary>
        /// Update slider tool values from shared context
        /// </summary>
        public void UpdateSliderToolValues()
        {
            // Slider tool value for Tilt Blur
            BlurTiltTool.SliderValue = (Ctx.ImageAdjust.BlurEffect.BlurType == BlurEffectType.TiltShift) ? (Single)Ctx.ImageAdjust.BlurEffect.BlurLevel : GetDefaultSliderValue(ToolId.BlurTiltTool);

            // Slider tool value for Tilt Circular
            BlurCircularTool.SliderValue = (Ctx.ImageAdjust.BlurEffect.BlurType == BlurEffectType.Circular) ? (Single)Ctx.ImageAdjust.BlurEffect.BlurLevel : GetDefaultSliderValue(ToolId.BlurCircularTool);
        }

        /// <summary>
        /// Reset SelectedSliderItem to null
        /// </summary>
        public void ResetSelectedSliderItem()
        {
            // Clearing the selection makes all area visibility getters return false.
            this._selectedSliderItem = null;
        }
    
        /// <summary>
        /// Cycles Off -&gt; Default -&gt; Manual -&gt; Off and raises BlurStateChanged once after
        /// the step.
        /// </summary>
        public void SetToNextBlurState()
        {
            switch (this.BlurState)
            {
                // From Off a slider item must already be selected; a null selection fails on the
                // Id read, and any other id throws.
                case BlurToggle.Off:
                    var blurEffectinfo = new BlurEffectInfo();

                    // selected circular blur
                    if (this._selectedSliderItem.Id == ToolId.BlurCircularTool)
                    {
                        blurEffectinfo.BlurType = BlurEffectType.Circular;
                        blurEffectinfo.BlurArea = GetBlurArea();
                        // Default mode always uses the configured default level, not the current
                        // slider position.
                        blurEffectinfo.BlurLevel = (int)this.GetDefaultSliderValue(ToolId.BlurCircularTool);
                    }
                    else if (this._selectedSliderItem.Id == ToolId.BlurTiltTool)
                    {
                        // selected tilt blur
                        blurEffectinfo.BlurType = BlurEffectType.TiltShift;
                        blurEffectinfo.BlurArea = GetBlurArea();
                        blurEffectinfo.BlurLevel = (int)this.GetDefaultSliderValue(ToolId.BlurTiltTool);
                    }
                    else
                    {
                        throw new Exception("Wrong blur state");
                    }
                  
                    //Save info in context
                    Ctx.ImageAdjust.BlurEffect = blurEffectinfo;
                    FiltersPipeline.SetBlurEffect(blurEffectinfo);

                    // selected circular blur
                    if (this._selectedSliderItem.Id == ToolId.BlurCircularTool)
                    {
                        CircularBlurAreaVisibility = true;
                    }
                    else if (this._selectedSliderItem.Id == ToolId.BlurTiltTool)
                    {
                        // selected tilt blur
                        RectangularBlurAreaVisibility = true;
                    }

                    BlurAreaVisibility = true;

                    this.BlurState = BlurToggle.Default;

                    this.FloatingTextViewModel.SelectedToolName = AppResources.NLNokiaCreativeStudioBlurDefaultText;

                    break;

                // Default -> Manual re-enables the area for whichever tool is selected; with
                // neither selected the state is inconsistent and throws.
                case BlurToggle.Default:

                    // selected circular blur
                    if (this.BlurCircularTool.IsSelected == true)
                    {
                        this.EnableCircularBlurArea();
                    }
                    else if (this.BlurTiltTool.IsSelected == true)
                    {
                        // selected tilt blur
                        this.EnableTiltBlurArea();
                    }
                    else
                    {
                        throw new Exception("Wrong blur state");
                    }

                    this.BlurState = BlurToggle.Manual;
                    this.FloatingTextViewModel.SelectedToolName = AppResources.NLNokiaCreativeStudioBlurManualText;

                    break;

                // Manual -> Off keeps the selected tool (argument true) so the user can toggle
                // back on, while the pipeline gets an empty blur.
                case BlurToggle.Manual:

                    if (Ctx.ImageAdjust.BlurEffect.BlurType == BlurEffectType.Circular)
                    {
                        this.DisableCircularBlurArea(true);
                    }
                    else if (Ctx.ImageAdjust.BlurEffect.BlurType == BlurEffectType.TiltShift)
                    {
                        this.DisableTiltBlurArea(true);
                    }
                    else
                    {
                        throw new Exception("Wrong blur state");
                    }

                    this.BlurState = BlurToggle.Off;
                    this.FloatingTextViewModel.SelectedToolName = AppResources.NLNokiaCreativeStudioBlurOffText;
                    break;

            }

            this.OnBlurStateChanged();
        }

  

        #region Private Methods
        /// <summary>
        /// Retrieves default Slider value for specified Tool item
        /// </summary>
        /// <param name="toolid">ToolId for which to get default value</param>
        /// <returns>Default slider value</returns>
        private double GetDefaultSliderValue(ToolId toolid)
        {
            // The configuration entry must be a SliderItemConfiguration; the as cast otherwise
            // yields null and the return fails.
            SliderItemConfiguration tool;
            switch (toolid)
            {
                case ToolId.BlurCircularTool:
                    tool = ItemsConfiguration.ToolItemStore[ToolId.BlurCircularTool] as SliderItemConfiguration;
                    break;

                case ToolId.BlurTiltTool:
                    tool = ItemsConfiguration.ToolItemStore[ToolId.BlurTiltTool] as SliderItemConfiguration;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(
                        "ToolId specified is not a supported slider item for blur");
            }

            return tool.SliderValue;
        }

        /// <summary>
        /// Delegate Command call back
        /// This method will be triggered on the blur item command
        /// </summary>
        /// <param name="commandParameter">The command parameter</param>
        private void OnBlurSelectionCommand(object commandParameter)
        {
            // The command requires an ISliderToolItem; null and other types throw.
            if (commandParameter == null)
            {
                throw new ArgumentNullException(
                    "commandParameter", "command parameter must be given to OnBlurSelectionCommand");
            }

            if (!(commandParameter is ISliderToolItem))
            {
                throw new ArgumentException(
                    "Unknown command parameter given to OnBlurSelectionCommand", "commandParameter");
            }

            var sliderItem = commandParameter as ISliderToolItem;

            // If blur on or off and Blur Hints title is visible then dont display it on selecting tool
            if (this._showHintText && sliderItem.IsSelected)
            {
                this._showHintText = false;
                this.FloatingTextViewModel.TitleHintText = AppResources.NLNokiaCreativeStudioBlurAdjustHintText;
            }

            switch (sliderItem.Id)
            {
                case ToolId.BlurCircularTool:
                    // IsSelected already holds the new state when the command runs, so true means
                    // the tool was just turned on.
                    if (this.BlurCircularTool.IsSelected == true)
                    {
                        this.EnableCircularBlurArea();
                        this.BlurState = BlurToggle.Default;
                        this.BlurToggleBtnEnabled = true;
                    }
                    else
                    {
                        // Turning a tool off clears the selection, restores the default slider
                        // value and sets Off, so the next selection starts from Default.
                        this.DisableCircularBlurArea(false);
                        this._blurCircularTool.SliderValue = GetDefaultSliderValue(ToolId.BlurCircularTool);
                        this.BlurToggleBtnEnabled = false;
                        this.BlurState = BlurToggle.Off;
                    }

                    this.OnBlurStateChanged();
                    break;

                case ToolId.BlurTiltTool:
                    if (this.BlurTiltTool.IsSelected == true)
                    {
                        EnableTiltBlurArea();
                        this.BlurState = BlurToggle.Default;
                        this.BlurToggleBtnEnabled = true;
                    }
                    else
                    {
                        DisableTiltBlurArea(false);
                        this._blurTiltTool.SliderValue = GetDefaultSliderValue(ToolId.BlurTiltTool);
                        this.BlurToggleBtnEnabled = false;
                        this.BlurState = BlurToggle.Off;
                    }

                    this.OnBlurStateChanged();
                    break;
            }

            // The selection may be null after a deselect, in which case the tool name is cleared.
            if (this._selectedSliderItem != null)
            {
                this.FloatingTextViewModel.SelectedToolName = this._selectedSliderItem.ItemName;
            }
            else
            {
                this.FloatingTextViewModel.ClearSeletedToolName();
            }

            this.RaiseSliderPropertyChanges();
        }

        /// <summary>
        /// Raise blur mode change event
        /// </summary>
        /// <param name="propertyName">Name of the property which changed and raised this event</param>
        private void OnBlurModeChanged ([CallerMemberName]string propertyName = null)
        {
            if (this.BlurModeChanged != null)
            {
                this.BlurModeChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raise blur state change event
        /// </summary>
        /// <param name="propertyName">Name of the property which changed and raised this event</param>
        private void OnBlurStateChanged([CallerMemberName]string propertyName = null)
        {
            if (this.BlurStateChanged != null)
            {
                this.BlurStateChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raise blur toggle enable change event
        /// </summary>
        /// <param name="propertyName">Name of the property which changed and raised this event</param>
        private void OnBlurToggleEnableChanged ([CallerMemberName]string propertyName = null)
        {
            if (this.BlurToggleEnableChanged != null)
            {
                this.BlurToggleEnableChanged (this, new EventArgs ());
            }
        }

        /// <summary>
        /// Enable tilt blur area
        /// </summary>
        private void EnableTiltBlurArea()
        {
            // If it is trasitioning from Circular Blur to Tilt Blur
            if (Ctx.ImageAdjust.BlurEffect.BlurType == BlurEffectType.Circular)
            {
                ResetBlurArea();
                this.BlurCircularTool.SliderValue = GetDefaultSliderValue(ToolId.BlurCircularTool);
               
                var blurEffectinfo = new BlurEffectInfo()
                {
                    BlurType = BlurEffectType.NoBlur,
                    BlurLevel = 1,
                    BlurArea = new Rect()
                };

                // Save the filter state, default filter option passed for clearing effects
                Ctx.ImageAdjust.BlurEffect = blurEffectinfo;
            }

            // Set before ApplyBlur and before the mode event, since ApplyBlur and GetBlurArea read
            // the selection to choose the blur type.
            this._selectedSliderItem = this.BlurTiltTool;
            this.OnBlurModeChanged();

            // Host.Content.ActualWidth/ActualHeight stay in portrait terms whatever the page
            // orientation, so the landscape branches below treat canvasHeight as the horizontal
            // extent and canvasWidth as the vertical one.
            double canvasWidth = System.Windows.Application.Current.Host.Content.ActualWidth;
            double canvasHeight = System.Windows.Application.Current.Host.Content.ActualHeight;

            // A zero-size stored area means no blur was placed yet, so a default band is laid out;
            // otherwise the area is rebuilt from the stored rect below.
            if (Ctx.ImageAdjust.BlurEffect.BlurArea.Width == 0 && Ctx.ImageAdjust.BlurEffect.BlurArea.Height == 0)
            {
                if (PageOrientationExtensions.IsPortrait(AppPageOrientation))
                {
                    // The band is widened by one line thickness on each side and shifted left by
                    // the same amount, so its side borders fall just outside the screen. Example:
                    // 480 wide, thickness 2, width 484 at left -2.
                    this.RectangularBlurAreaWidth = canvasWidth + 2 * LineThickness;
                    // Default band height of 200 canvas units, centred vertically.
                    this.RectangularBlurAreaHeight = 200;
                    this.RectangularBlurAreaCanvasLeft = -this.LineThickness;

                    this.RectangularBlurAreaCanvasTop = (canvasHeight - this.RectangularBlurAreaHeight) / 2;
                }
                else if (PageOrientationExtensions.IsLandscape(AppPageOrientation))
                {
                    // Landscape uses canvasHeight as the horizontal extent; the extra 2 and the
                    // extra -1 push the borders one more unit past each edge.
                    this.RectangularBlurAreaWidth = canvasHeight + 2 * LineThickness + 2;
                    this.RectangularBlurAreaHeight = 200;
                    this.RectangularBlurAreaCanvasLeft = (-this.LineThickness)  - 1;
                    this.RectangularBlurAreaCanvasTop = (canvasWidth - this.RectangularBlurAreaHeight) / 2;
                }
                else
                {
                    throw new Exception("Unknown orientation");
                }
            }
         
            // Only reached with both fields zero, which follows ResetBlurArea or a fresh instance
            // while a stored area exists; the on-screen rect is then restored from the saved
            // image-space rect.
            if (this.RectangularBlurAreaWidth == 0 && this.RectangularBlurAreaHeight == 0)
            {
                System.Windows.Rect result = CalculateBlurRect();
                this.RectangularBlurAreaWidth = result.Width;
                this.RectangularBlurAreaHeight = result.Height;
                this.RectangularBlurAreaCanvasLeft = result.X;
                this.RectangularBlurAreaCanvasTop = result.Y;
            }

            // ApplyBlur runs before the area is shown so the pipeline holds the new rect when the
            // overlay appears.
            this.ApplyBlur();
            this.RectangularBlurAreaVisibility = true;
            this.BlurAreaVisibility = true;
        }

        /// <summary>
        /// Calculates Blur Rectangle
        /// </summary>
        /// <returns>Blur rectangle</returns>
        private System.Windows.Rect CalculateBlurRect()
        {
            System.Windows.Rect rectBlurBound = new System.Windows.Rect();

            double blurWidth = Ctx.ImageAdjust.BlurEffect.BlurArea.Width;
            double blurHeight = Ctx.ImageAdjust.BlurEffect.BlurArea.Height;
            double blurY = Ctx.ImageAdjust.BlurEffect.BlurArea.Top;
            double blurX = Ctx.ImageAdjust.BlurEffect.BlurArea.Left;

            double canvasWidth = System.Windows.Application.Current.Host.Content.ActualWidth;
            double canvasHeight = System.Windows.Application.Current.Host.Content.ActualHeight;

            double originalImageHeight = this.ImageHeight;
            double originalImageWidth = this.ImageWidth;

            //Calculate original aspect ratio and canvas aspect ratio
            double aspectRatioOriginalImageP = originalImageHeight / originalImageWidth;
            double aspectRatioOriginalImageL = 1 / aspectRatioOriginalImageP;
            double aspectRatioCanvasImageP = canvasHeight / canvasWidth;

            // if its in portrait mode
            if (PageOrientationExtensions.IsPortrait(AppPageOrientation))
            {
                // if original aspect ratio is less than canvas aspect ratio then original image is filled in Width
                if (aspectRatioOriginalImageP <= aspectRatioCanvasImageP)
                {
                    // Get Scaling ratio in Width
                    var scaleRatioW = canvasWidth / originalImageWidth;

                    // Get Original Image Height in the canvas
                    var currentHeight = originalImageHeight * scaleRatioW;

                    // To get the canvastop, substract original height and scaled height
                    var canvastop = (canvasHeight - currentHeight) / 2;

                    // Get Blur Width
                    rectBlurBound.Width = blurWidth * scaleRatioW;

                    // Get Blur Height
                    rectBlurBound.Height = blurHeight * scaleRatioW;

                    // Calculate Canvas Blur X
                    rectBlurBound.X = blurX * scaleRatioW;

                    // Calculate Canvas Blur Y
                    rectBlurBound.Y = canvastop + (blurY * scaleRatioW);
                }
                else
                {
                    // Get Scaling ratio in Height
                    var scaleRatioH = canvasHeight / originalImageHeight;

                    // Get Original Image Width in the canvas
                    var currentWidth = originalImageWidth * scaleRatioH;

                    // To get the canvasLeft, substract originalwidth and scaled width
                    var canvasLeft = (canvasWidth - currentWidth) / 2;

                    // Get Blur Width
                    rectBlurBound.Width = blurWidth * scaleRatioH;

                    // Get Blur Height
                    rectBlurBound.Height = blurHeight * scaleRatioH;

                    // Calculate Canvas Blur X
                    rectBlurBound.X = canvasLeft + (blurX * scaleRatioH);

                    // Calculate Canvas Blur Y
                    rectBlurBound.Y = blurY * scaleRatioH;
                }
            }
            else if (PageOrientationExtensions.IsLandscape(AppPageOrientation))
            {
                // if original aspect ratio is less than canvas aspect ratio then original image is filled in Width
                // i,e image height > width
                if (aspectRatioOriginalImageL <= aspectRatioCanvasImageP)
                {
                    // if image orientation and canvas orientation are same then
                    // get the scaling value from the width which is height of the canvas
                    var scaleRatioW = canvasWidth / originalImageHeight;

                    // Get Image Ratio in the canvas
                    var currentWidth = originalImageWidth * scaleRatioW;

                    // To get the canvasLeft, substract width and get rendering image width
                    var canvasLeft = (canvasHeight - currentWidth) / 2;

                    rectBlurBound.Width = blurWidth * scaleRatioW;
                    rectBlurBound.Height = blurHeight * scaleRatioW;
                    rectBlurBound.X = canvasLeft + (blurX * scaleRatioW);
                    rectBlurBound.Y = blurY * scaleRatioW;
                }
                else
                {
                    // if the canvas orientation is landscape and image orientation is portrait
                    // get the scaling value in terms of diagonal of the image
                    var scaleRatioH = canvasHeight / originalImageWidth;

                    // Get Image Height in the canvas
                    var currentHeight = originalImageHeight * scaleRatioH;

                    // To get the canvastop, substract original height and scaled height
                    var canvastop = (canvasWidth - currentHeight) / 2;

                    rectBlurBound.Width = blurWidth * scaleRatioH;
                    rectBlurBound.Height = blurHeight * scaleRatioH;
                    rectBlurBound.X = blurX * scaleRatioH;
                    rectBlurBound.Y = canvastop + (blurY * scaleRatioH);
                }
            }
            else
            {
                // Only portrait and landscape are mapped; any other orientation value fails loudly
                // rather than return an empty rect.
                throw new Exception("Unknown orientation");
            }
            return rectBlurBound;
        }

        /// <summary>
        /// Disable tilt blur
        /// </summary>
        /// <param name="toggleBlurOff">Boolean to indicate whether that user has switched the
        /// blur to off through the Blurpanel</param>
        private void DisableTiltBlurArea(bool toggleBlurOff = false)
        {
            if (!toggleBlurOff)
            {
                this._selectedSliderItem = null;
            }

            RectangularBlurAreaVisibility = false;
            BlurAreaVisibility = false;
            ApplyBlur(toggleBlurOff);
        }

        /// <summary>
        /// Enable circular blur
        /// </summary>
        private void EnableCircularBlurArea()
        {
            // If it is trasitioning from Tilt Blur to Circular Blur
            if (Ctx.ImageAdjust.BlurEffect.BlurType == BlurEffectType.TiltShift)
            {
                this.ResetBlurArea();
                this.BlurTiltTool.SliderValue = GetDefaultSliderValue(ToolId.BlurTiltTool);
                Ctx.ImageAdjust.BlurEffect = new BlurEffectInfo();
            }

            this._selectedSliderItem = this.BlurCircularTool;
            this.OnBlurModeChanged();
            
            double canvasWidth = System.Windows.Application.Current.Host.Content.ActualWidth;
            double canvasHeight = System.Windows.Application.Current.Host.Content.ActualHeight;

            if (Ctx.ImageAdjust.BlurEffect.BlurArea.Width == 0 &&
                Ctx.ImageAdjust.BlurEffect.BlurArea.Height == 0)
            {
                // Default circle is 200x200 canvas units, centred.
                this.CircularBlurAreaWidth = 200;
                this.CircularBlurAreaHeight = 200;

                if (PageOrientationExtensions.IsPortrait(AppPageOrientation))
                {
                    this.CircularBlurAreaCanvasLeft = (canvasWidth - this.CircularBlurAreaWidth) / 2;
                    this.CircularBlurAreaCanvasTop = (canvasHeight - this.CircularBlurAreaHeight) / 2;
                }
                else if (PageOrientationExtensions.IsLandscape(AppPageOrientation))
                {
                    // Landscape swaps the canvas dimensions, because the host size stays in
                    // portrait terms.
                    this.CircularBlurAreaCanvasLeft = (canvasHeight - this.CircularBlurAreaHeight) / 2;
                    this.CircularBlurAreaCanvasTop = (canvasWidth - this.CircularBlurAreaWidth) / 2;
                }
                else
                {
                    throw new Exception("Unknown orientation");
                }
            }

            // Restores the circle from the saved image-space area when the on-screen fields were
            // reset to zero.
            if (this.CircularBlurAreaWidth == 0 && this.CircularBlurAreaHeight == 0)
            {
                System.Windows.Rect result = CalculateBlurRect();
                this.CircularBlurAreaWidth = result.Width;
                this.CircularBlurAreaHeight = result.Height;
                this.CircularBlurAreaCanvasLeft = result.X;
                this.CircularBlurAreaCanvasTop = result.Y;
            }

            this.ApplyBlur();
            this.CircularBlurAreaVisibility = true;
            this.BlurAreaVisibility = true;
        }

        /// <summary>
        /// This method will set the blur state if the user switch back to 
        /// state from the back button of the PopUpconatainer
        /// </summary>
        /// <param name="type">Blur Type</param>
        private void BlurStateManualDefaultCheck(BlurEffectType type)
        {
            switch (Ctx.ImageAdjust.BlurEffect.BlurType)
            {
                case BlurEffectType.Circular:
                    if (Ctx.ImageAdjust.BlurEffect.BlurLevel == (int)this.GetDefaultSliderValue(ToolId.BlurCircularTool))
                    {
                        this.BlurState = BlurToggle.Default;
                    }
                    else
                    {
                        this.BlurState = BlurToggle.Manual;
                    }
                    break;

                case BlurEffectType.TiltShift:
                    if (Ctx.ImageAdjust.BlurEffect.BlurLevel == (int)this.GetDefaultSliderValue(ToolId.BlurTiltTool))
                    {
                        this.BlurState = BlurToggle.Default;
                    }
                    else
                    {
                        this.BlurState = BlurToggle.Manual;
                    }
                    break;
            }
        }
        #endregion
    }
}
