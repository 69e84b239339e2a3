/*
 * Three ambient light levels plus UNKNOWN, with fixed values 0 to 3.
 */
namespace TouchDisplaySettings
{
    public enum BrightnessCondition
    {
        Dark = 0,
        Normal = 1,
        Bright = 2,
        UNKNOWN = 3
    }
}
