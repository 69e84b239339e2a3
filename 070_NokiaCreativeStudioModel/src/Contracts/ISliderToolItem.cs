using System;

namespace Nokia.CreativeStudio.Model.Contracts
{
    /// <summary>
    /// Interface of slider style picker item.
    /// </summary>
    public interface ISliderToolItem : IPickerItem
    {
        /// <summary>
        /// Values are logical; SetUiValueRangeAndFormat defines how they are shown.
        /// </summary>
        double MinValue { get; set; }        

        double MaxValue { get; set; }

        double SmallChange { get; set; }

        double LargeChange { get; set; }

        double SliderValue { get; set; }

        double DefaultValue { get; set; }

        string SliderValueText { get; set; }

        void ResetSliderValueToDefault();

        /// <summary>
        /// Must be called before values are converted to text, since the conversion uses this range
        /// and format.
        /// </summary>
        void SetUiValueRangeAndFormat(double uiMaxValue, double uiMinValue, string format);

        /// <summary>
        /// Convert the value to a value that the user can recognize.
        /// </summary>
        string ConvertDoubleToSliderValueUiText(double value);
    }
}
