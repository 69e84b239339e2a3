using System;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.Model.Contracts;
using Nokia.CreativeStudio.L10n.Resx;
using System.Windows;

namespace Nokia.CreativeStudio.ViewModel
{
    /// <summary>
    /// View model for the adjust screen. It holds five slider tools (brightness, shadows, colour
    /// tone, clarity and saturation) and a one-tap auto-fix item. Slider changes are written into
    /// Ctx.ImageAdjust and then sent to FiltersPipeline.
    /// </summary>
    public class AdjustViewModel : SliderViewModelBase
    {
        /// <summary>
        /// The auto fix tool item, auto enhance single selection to other adjust tools if set.
        /// </summary>
        private ToolPickerItem _autofixToolItem;

        private DelegateCommand _autofixCommand;

        /// <summary>
        /// Contains the item that manages brightness adjustment.
        /// </summary>
        private ISliderToolItem _brightnessAdjuster;

        /// <summary>
        /// Contains the item that manages shadows adjustment.
        /// </summary>
        private ISliderToolItem _shadowsAdjuster;

        /// <summary>
        /// Contains the item that manages colour tone adjustment.
        /// </summary>
        private ISliderToolItem _colorToneAdjuster;

        /// <summary>
        /// Contains the item that manages clarity adjustment.
        /// </summary>
        private ISliderToolItem _clarityAdjuster;

        /// <summary>
        /// Contains the item that manages saturation adjustment.
        /// </summary>
        private ISliderToolItem _vibranceAndDesaturationAdjuster;

        private DelegateCommand _adjustToolSelectedCommand;

        public AdjustViewModel()
        {
            AutofixCommand = new DelegateCommand(OnAutofixCommand);
            AdjustToolSelectedCommand = new DelegateCommand(OnAdjustToolSelectedCommand);
        }

        public IsBusyViewModel IsBusyViewModel { get; set; }

        /// <summary>
        /// Gets or sets the auto fix tool item, auto enhance single selection to other adjust tools if set.
        /// </summary>
        public ToolPickerItem AutofixToolItem
        {
            get
            {
                return _autofixToolItem;
            }

            set
            {
                _autofixToolItem = value;
                OnPropertyChanged("AutofixToolItem");
            }
        }

        public DelegateCommand AutofixCommand
        {
            get
            {
                return _autofixCommand;
            }

            set
            {
                _autofixCommand = value;
                OnPropertyChanged("AutofixCommand");
            }
        }

        public DelegateCommand AdjustToolSelectedCommand
        {
            get
            {
                return _adjustToolSelectedCommand;
            }

            set
            {
                _adjustToolSelectedCommand = value;
                OnPropertyChanged("AdjustToolSelectedCommand");
            }
        }

        /// <summary>
        /// Gets or sets a value indicatig the config store for the brightness adjuster tool.
        /// </summary>
        public ISliderToolItem BrightnessAdjuster
        {
            get
            {
                return _brightnessAdjuster;
            }

            set
            {
                _brightnessAdjuster = value;
                OnPropertyChanged("BrightnessAdjuster");
            }
        }

        /// <summary>
        /// Gets or sets the item that manages shadows adjustment.
        /// </summary>
        public ISliderToolItem ShadowsAdjuster
        {
            get
            {
                return _shadowsAdjuster;
            }

            set
            {
                _shadowsAdjuster = value;
                OnPropertyChanged("ShadowsAdjuster");
            }
        }

        /// <summary>
        /// Gets or sets a value indicatig the config store for the hue adjuster tool.
        /// </summary>
        public ISliderToolItem ColorToneAdjuster
        {
            get
            {
                return _colorToneAdjuster;
            }

            set
            {
                _colorToneAdjuster = value;
                OnPropertyChanged("ColorToneAdjuster");
            }
        }

        /// <summary>
        /// Gets or sets a value indicatig the config store for the Clarity adjuster tool.
        /// </summary>
        public ISliderToolItem ClarityAdjuster
        {
            get
            {
                return _clarityAdjuster;
            }

            set
            {
                _clarityAdjuster = value;
                OnPropertyChanged("ClarityAdjuster");
            }
        }

        /// <summary>
		/// Gets or sets the item that manages saturation adjustment.
		/// </summary>
		public ISliderToolItem VibranceAndDesaturationAdjuster
		{
			get
			{
			    return _vibranceAndDesaturationAdjuster;
			}

            set
            {
                _vibranceAndDesaturationAdjuster = value;
                OnPropertyChanged("VibranceAndDesaturationAdjuster");
            }
		}

        /// <summary>
        /// Inits all the items used in adjust tool. Configure the bound collections and objects.
        /// </summary>
        public void InitToolPanelItems()
        {
            // These ids must exist in the AdjustGroup tool set, because the dictionary lookups
            // below throw if a key is missing.
            var adjustTools = ItemsViewModelsFactory.CreateToolItemsDictionary<ISliderToolItem>(ItemsConfiguration.ToolsSet[ToolGroupId.Adjust]);

            BrightnessAdjuster = adjustTools[ToolId.BrightnessAdjuster];

            ShadowsAdjuster = adjustTools[ToolId.ShadowsAdjuster];

            ColorToneAdjuster = adjustTools[ToolId.ColorToneAdjuster];

            ClarityAdjuster = adjustTools[ToolId.ClarityAdjuster];

            VibranceAndDesaturationAdjuster = adjustTools[ToolId.VibranceAndDesaturationAdjuster];

            AutofixToolItem = new ToolPickerItem
            {
                Id = ToolId.AutofixToolConfirm,
                IsEnabled = true,
                ItemName = AppResources.NLNokiaCreativeStudioAutofixText
            };
        }

        /// <summary>
        /// Copies the stored adjustment values back into the slider items so the UI matches the
        /// model. These assignments go straight to the items and skip the SliderValue setter, so
        /// they do not call the pipeline again.
        /// </summary>
        public void UpdateSliderToolValues()
        {
            VibranceAndDesaturationAdjuster.SliderValue = Ctx.ImageAdjust.VibranceAndDesaturation;
            ShadowsAdjuster.SliderValue = Ctx.ImageAdjust.Shadows;
            BrightnessAdjuster.SliderValue = Ctx.ImageAdjust.Brightness;
            ColorToneAdjuster.SliderValue = Ctx.ImageAdjust.ColorTone;
            ClarityAdjuster.SliderValue = Ctx.ImageAdjust.Clarity;
        }

        public void ResetSliderToolSelections()
        {
            BrightnessAdjuster.IsSelected = false;
            ShadowsAdjuster.IsSelected = false;
            ColorToneAdjuster.IsSelected = false;
            ClarityAdjuster.IsSelected = false;
            VibranceAndDesaturationAdjuster.IsSelected = false;
        }


        /// <summary>
        /// Activates adjust tool.
        /// It will show the selection state in the adjust tool and its config store is fetched into SliderViewModel,
        /// where user will control value change in the certain range.
        /// </summary>
        public void Activate()
        {
            //decides which slider to show
            if (BrightnessAdjuster.IsSelected)
            {
                _selectedSliderItem = BrightnessAdjuster;
            }
            else if (ShadowsAdjuster.IsSelected)
            {
                _selectedSliderItem = ShadowsAdjuster;
            }
            else if (ColorToneAdjuster.IsSelected)
            {
                _selectedSliderItem = ColorToneAdjuster;
            }
            else if (ClarityAdjuster.IsSelected)
            {
                _selectedSliderItem = ClarityAdjuster;
            }
            else if (VibranceAndDesaturationAdjuster.IsSelected)
            {
                _selectedSliderItem = VibranceAndDesaturationAdjuster;
            }
            //keep selected in carusel
            else if (null != _selectedSliderItem)
            {
                _selectedSliderItem.IsSelected = true;
            }

            RaiseSliderPropertyChanges();
        }

        public void ResetSelectedSliderItem()
        {
            _selectedSliderItem = null;
        }

        protected override void OnSliderValueChangedAction(double value)
        {
            base.OnSliderValueChangedAction(value);

            ApplyAdjust(value);
        }

        private void OnAdjustToolSelectedCommand(object commandParameter)
        {
            // The command parameter must be the tool item itself. A null or wrongly typed
            // parameter throws and is not ignored.
            if (null == commandParameter)
            {
                throw new ArgumentNullException("commandParameter", "command parameter must be given to OnAdjustToolSelectedCommand");
            }

            if (!(commandParameter is ISliderToolItem))
            {
                throw new ArgumentException("command parameter must be type of ISliderToolItem for OnAdjustToolSelectedCommand", "commandParameter");
            }

            var toolItem = commandParameter as ISliderToolItem;

            // Tapping a tool that is already selected deselects it, and the item arrives here with
            // IsSelected false. In that case the slider selection is cleared.
            if (toolItem.IsSelected)
            {
                _selectedSliderItem = commandParameter as ISliderToolItem;
                FloatingTextViewModel.SelectedToolName = _selectedSliderItem.ItemName;
            }
            else
            {
                _selectedSliderItem = null;
            }

            RaiseSliderPropertyChanges();
        }

        private void OnAutofixCommand(object commandParameter)
        {
            // The busy indicator is turned on here, but it is not turned off in this method.
            IsBusyViewModel.TopScreenIndicatorIsVisible = true;
            IsBusyViewModel.IsBusyMode = IsBusyMode.BusyUntilProsessingReady;
            IsBusyViewModel.IsBusy = true;

            ApplyAutoEnhance(AutofixToolItem);
        }

        #region Apply tool methods

	    private void ApplyAutoEnhance(IPickerItem item)
		{
			// The auto-fix state follows the picker item's IsSelected flag, so the same command
			// switches auto-fix on and off.
			Ctx.ImageAdjust.AutoFix = item.IsSelected;

			if (Ctx.ImageAdjust.AutoFix)
			{
				FloatingTextViewModel.SelectedToolName = item.ItemName;
                
                //after auto fix, clear other slider values
				Ctx.ImageAdjust.ResetAdjustments();
				UpdateSliderToolValues();
                ResetSliderToolSelections();
			}

            // This runs both when auto-fix is switched on and when it is switched off, and it
            // always passes the current manual values.
            FiltersPipeline.SetAutoEnhance(Ctx.ImageAdjust.AutoFix,
                                           Ctx.ImageAdjust.VibranceAndDesaturation,
                                           Ctx.ImageAdjust.Shadows,
                                           Ctx.ImageAdjust.Brightness,
                                           Ctx.ImageAdjust.Clarity,
                                           Ctx.ImageAdjust.ColorTone
                                           );
		}

        private void ApplyAdjust(double value)
        {
            var newValue = (float)value;

            // Ids without a case here leave the model unchanged, but the pipeline is still called
            // with the current values.
            switch (_selectedSliderItem.Id)
            {
                case ToolId.BrightnessAdjuster:
                    Ctx.ImageAdjust.Brightness = newValue;
                    break;

                case ToolId.ShadowsAdjuster:
                    Ctx.ImageAdjust.Shadows = newValue;
                    break;

                case ToolId.ColorToneAdjuster:
                    Ctx.ImageAdjust.ColorTone = newValue;
                    break;

                case ToolId.ClarityAdjuster:
                    Ctx.ImageAdjust.Clarity = newValue;
                    break;

                case ToolId.VibranceAndDesaturationAdjuster:
                    Ctx.ImageAdjust.VibranceAndDesaturation = newValue;
                    break;
            }

            // All five values are sent every time, so one slider change re-applies the full set of
            // adjustments.
            FiltersPipeline.Adjust(Ctx.ImageAdjust.VibranceAndDesaturation,
                                            Ctx.ImageAdjust.Shadows,
                                            Ctx.ImageAdjust.Brightness,
                                            Ctx.ImageAdjust.Clarity,
                                            Ctx.ImageAdjust.ColorTone
                                            );
        }

        #endregion
    }
}
