/*
 * Slider identifiers: temperature, tint, saturation, three manual brightness bands, automatic
 * brightness, then NONE and UNKNOWN.
 */
namespace TouchDisplaySettings
{
    public enum SliderType
    {
        Temperature = 0,
        Tint = 1,
        Saturation = 2,
        ManualBrightnessHigh = 3,
        ManualBrightnessMedium = 4,
        ManualBrightnessLow = 5,
        AutomaticBrightness = 6,
        NONE = 7,
        UNKNOWN = 8
    }
}
