using System;
using System.Linq;
using System.Linq.Expressions;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.Model.Contracts;

namespace Nokia.CreativeStudio.ViewModel
{
    /// <summary>
    /// Base for screens that drive one slider at a time. The Slider* properties forward to
    /// whichever ISliderToolItem is selected, and when none is selected they read 0 and ignore
    /// writes.
    /// </summary>
    public class SliderViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Holds a reference to a selected slider item.
        /// </summary>
        protected ISliderToolItem _selectedSliderItem;

        /// <summary>
        /// The view model for floating text
        /// </summary>
        public FloatingTextViewModel FloatingTextViewModel { get; set; }

        /// <summary>
        /// Holds the initial value of a slider before change.
        /// </summary>
        public double SliderInitialValue { get; set; }

        /// <summary>
        /// Gets a reference to an instance of the selected slider item.
        /// </summary>
        public ISliderToolItem SelectedSliderItem
        {
            get
            {
                return _selectedSliderItem;
            }
        }

        /// <summary>
        /// Gets a value if the corresponding slider is selected.
        /// </summary>
        public bool IsSliderHitTestVisible
        {
            get
            {
                // With no selected item the slider must not take input, so it reports not hit-test
                // visible.
                if (null == _selectedSliderItem)
                {
                    return false;
                }

                return _selectedSliderItem.IsSelected;
            }
        }

        /// <summary>
        /// Gets or sets the SliderValue property from a selected slider.
        /// </summary>
        public double SliderValue
        {
            get
            {
                if (null == _selectedSliderItem)
                {
                    return 0;
                }

                return _selectedSliderItem.SliderValue;
            }

            set
            {
                if (null != _selectedSliderItem)
                {
                    _selectedSliderItem.SliderValue = value;
                    // The property change is raised before the pipeline action runs, so the bound
                    // slider shows the new value even if that action throws.
                    OnPropertyChanged("SliderValue");
                    // apply to filters pipeline
                    OnSliderValueChangedAction(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the MaxValue property from a selected slider.
        /// </summary>
        public double SliderMaxValue
        {
            get
            {
                if (null == _selectedSliderItem)
                {
                    return 0;
                }

                return _selectedSliderItem.MaxValue;
            }

            set
            {
                if (null != _selectedSliderItem)
                {
                    _selectedSliderItem.MaxValue = value;
                    OnPropertyChanged("SliderMaxValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets the MinValue property from a selected slider.
        /// </summary>
        public double SliderMinValue
        {
            get
            {
                if (null == _selectedSliderItem)
                {
                    return 0;
                }

                return _selectedSliderItem.MinValue;
            }

            set
            {
                if (null != _selectedSliderItem)
                {
                    _selectedSliderItem.MinValue = value;
                    OnPropertyChanged("SliderMinValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets the SmallChange property from a selected slider.
        /// </summary>
        public double SliderSmallChange
        {
            get
            {
                if (null == _selectedSliderItem)
                {
                    return 0;
                }

                return _selectedSliderItem.SmallChange;
            }

            set
            {
                if (null != _selectedSliderItem)
                {
                    _selectedSliderItem.SmallChange = value;
                    OnPropertyChanged("SliderSmallChange");
                }
            }
        }

        /// <summary>
        /// Gets or sets the LargeChange property from a selected slider.
        /// </summary>
        public double SliderLargeChange
        {
            get
            {
                if (null == _selectedSliderItem)
                {
                    return 0;
                }

                return _selectedSliderItem.LargeChange;
            }

            set
            {
                if (null != _selectedSliderItem)
                {
                    _selectedSliderItem.LargeChange = value;
                    OnPropertyChanged("SliderLargeChange");
                }
            }
        }

        /// <summary>
        /// Records one history entry that runs from SliderInitialValue to the current value.
        /// SliderInitialValue has to be captured when the drag starts, otherwise the entry would
        /// hold a stale start value. There is no null check here, so a slider item must be
        /// selected.
        /// </summary>
        public void AddSliderValueToHistory()
        {
            // each time operation is completed finally add a new history
            AddHistory(_selectedSliderItem, (float)SliderInitialValue, (float)_selectedSliderItem.SliderValue, ImageEditingHistoryOperationType.NoEffect);
        }

        /// <summary>
        /// Reset the SliderItem value
        /// </summary>
        public virtual void ResetSliderValue()
        {
            //updates the property information to the model

            switch (SelectedSliderItem.Id)
            {
                // Each case writes the configured default through the SliderValue setter. That
                // setter also pushes the value to the pipeline and the floating text, and it does
                // nothing if no item is selected.
                case ToolId.BrightnessAdjuster:
                    SliderValue = ((SliderItemConfiguration)ItemsConfiguration.ToolItemStore[ToolId.BrightnessAdjuster]).SliderValue;
                    break;

                case ToolId.ClarityAdjuster:
                    SliderValue = ((SliderItemConfiguration)ItemsConfiguration.ToolItemStore[ToolId.ClarityAdjuster]).SliderValue;
                    break;

                case ToolId.ColorToneAdjuster:
                    SliderValue = ((SliderItemConfiguration)ItemsConfiguration.ToolItemStore[ToolId.ColorToneAdjuster]).SliderValue;
                    break;

                case ToolId.VibranceAndDesaturationAdjuster:
                    SliderValue = ((SliderItemConfiguration)ItemsConfiguration.ToolItemStore[ToolId.VibranceAndDesaturationAdjuster]).SliderValue;
                    break;

                case ToolId.ShadowsAdjuster:
                    SliderValue = ((SliderItemConfiguration)ItemsConfiguration.ToolItemStore[ToolId.ShadowsAdjuster]).SliderValue;
                    break;

                case ToolId.DepthOfFieldSliderItem:
                    SliderValue = ((SliderItemConfiguration)ItemsConfiguration.ToolItemStore[ToolId.DepthOfFieldSliderItem]).SliderValue;
                    break;

                case ToolId.BlurCircularTool:
                    SliderValue = ((SliderItemConfiguration)ItemsConfiguration.ToolItemStore[ToolId.BlurCircularTool]).SliderValue;
                    break;

                case ToolId.BlurTiltTool:
                    SliderValue = ((SliderItemConfiguration)ItemsConfiguration.ToolItemStore[ToolId.BlurTiltTool]).SliderValue;
                    break;

                // Any tool id not listed above throws, so a new slider tool needs its own case
                // here.
                default:
                    throw new ArgumentOutOfRangeException("ToolId specified is not a supported slider item");
            }

        }

        /// <summary>
        /// Re-raises every slider binding after the selected item changes. The slider bindings are
        /// raised only when an item is selected, but hit-test visibility is always refreshed so the
        /// slider gets disabled when the selection is cleared.
        /// </summary>
        protected void RaiseSliderPropertyChanges()
        {
            if (null != _selectedSliderItem)
            {
                OnPropertyChanged(() => SliderValue);
                OnPropertyChanged(() => SliderSmallChange);
                OnPropertyChanged(() => SliderLargeChange);
                OnPropertyChanged(() => SliderMaxValue);
                OnPropertyChanged(() => SliderMinValue);
            }

            RaiseSliderInteractionModeChange();
        }

        private void RaiseSliderInteractionModeChange()
        {
            OnPropertyChanged(() => IsSliderHitTestVisible);
        }

        /// <summary>
        /// Performs a custom action when the value of the slider is changed.
        /// </summary>
        protected virtual void OnSliderValueChangedAction(double value)
        {
            // Needs FloatingTextViewModel and a selected item to be set, since neither is checked
            // for null here.
            FloatingTextViewModel.SliderValueText = _selectedSliderItem.SliderValueText;
        }
    }
}
