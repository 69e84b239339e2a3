using System;
using Nokia.CreativeStudio.Model.Contracts;

namespace Nokia.CreativeStudio.Model
{
    /// <summary>
    /// Refers to slider adjuster type item.
    /// </summary>
    public class SliderToolPickerItem : ToolPickerItem, ISliderToolItem
    {
        /// <summary>
        /// Invisible left-to-right mark put before signed values.
        /// </summary>
        private const char LeftToRightPaddingChar = '\u200E'; // implicit Unicode LTR character, used to display text in correct order

        // logical measures
        private double _sliderValue;
        private double _maxValue = 0.999;
        private double _minValue = -1;
        private double _smallChange = 1;
        private double _largeChange = 5;

        // UI measures
        private double _uiValueRange;
        private double _uiMaxValue;
        private double _uiMinValue;
        private string _uiStringFormat;

        private string _sliderValueText;

        public double DefaultValue { get; set; }

        /// <summary>
        /// Current slider value.
        /// This value can be in format of percentage, scale etc. depending on the type of adjuster.
        /// </summary>
        public double SliderValue
        {
            get
            {
                return _sliderValue;
            }
            set
            {
                var tempValue = value;

                // Set adjust value to multiple of SmallChange
                if (_smallChange != 0)
                {
                    // Snaps to the nearest multiple of SmallChange counted from MinValue, so with
                    // MinValue -1 and SmallChange 0.25 an input of 0.3 becomes -1 + round(5.2) *
                    // 0.25 = 0.25.
                    tempValue = (Math.Round((value - this._minValue) / this._smallChange)) * this._smallChange + this._minValue;
                    // Rounding up can step past MaxValue (0.999 by default), so the snapped value
                    // is clamped back down; nothing clamps it at MinValue.
                    if (tempValue > _maxValue)
                    {
                        tempValue = _maxValue;
                    }
                }

                // The text is recomputed and the change raised only when the snapped value
                // differs, so setting a value that snaps to the current one raises no event.
                if (_sliderValue != tempValue)
                {
                    _sliderValue = tempValue;

                    // The text is set before SliderValue is raised, so a listener reacting to
                    // SliderValue already reads the matching text.
                    SliderValueText = ConvertDoubleToSliderValueUiText(_sliderValue);
                    OnPropertyChanged("SliderValue");
                }
            }
        }

        public double MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                _maxValue = value;
                OnPropertyChanged("MaxValue");
            }
        }

        public double MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                _minValue = value;
                OnPropertyChanged("MinValue");
            }
        }

        public double SmallChange
        {
            get
            {
                return _smallChange;
            }
            set
            {
                _smallChange = value;
                OnPropertyChanged("SmallChange");
            }
        }

        public double LargeChange
        {
            get
            {
                return _largeChange;
            }
            set
            {
                _largeChange = value;
                OnPropertyChanged("LargeChange");
            }
        }

        /// <summary>
        /// Current slider value in string format.
        /// </summary>
        public string SliderValueText
        {
            get
            {
                return _sliderValueText;
            }
            set
            {
                _sliderValueText = value;
                OnPropertyChanged("SliderValueText");
            }
        }

        /// <summary>
        /// Convert the value to a value that the user can recognize.
        /// </summary>
        public string ConvertDoubleToSliderValueUiText(double value)
        {
            // Maps the logical range linearly onto the UI range, e.g. logical -1..1 onto UI
            // -100..100 turns 0.5 into 50. It needs MaxValue != MinValue and
            // SetUiValueRangeAndFormat to have been called first, or the UI range is 0 and the
            // format is null.
            double displayValue = (value - MinValue) * _uiValueRange / (MaxValue - MinValue) + _uiMinValue;

            // Anything that would show as zero after rounding is shown as a bare "0", so no "+0"
            // or "-0" appears.
            if (displayValue >= -0.5 && displayValue < 0.5)
            {
                return "0";
            }

            if (displayValue >= 0.5)
            {
                // The LTR mark keeps the sign in front of the number when the surrounding text
                // runs right to left.
                return LeftToRightPaddingChar + "+" + displayValue.ToString(_uiStringFormat);
            }
            else
            {
                return LeftToRightPaddingChar + displayValue.ToString(_uiStringFormat);
            }

        }

        /// <summary>
        /// Reset slider value to default
        /// </summary>
        public void ResetSliderValueToDefault()
        {
            // Goes through the SliderValue setter, so the default is snapped and clamped like any
            // other value.
            SliderValue = DefaultValue;
        }

        /// <summary>
        /// Sets the UI value range and format of slider values to be displayed on the slider popup.
        /// </summary>
        /// <param name="uiMaxValue">Maximum value of Slider value range to be displayed on UI</param>
        /// <param name="uiMinValue">Minimum value of Slider value range to be displayed on UI</param>
        /// <param name="format">Format of values to be displayed on the UI</param>
        public void SetUiValueRangeAndFormat(double uiMaxValue, double uiMinValue, string format)
        {
            _uiMaxValue = uiMaxValue;
            _uiMinValue = uiMinValue;
            // The range is cached here and used for every later conversion; changing Min or Max of
            // the UI scale needs another call.
            _uiValueRange = uiMaxValue - uiMinValue;
            _uiStringFormat = format;
        }
    }
}
