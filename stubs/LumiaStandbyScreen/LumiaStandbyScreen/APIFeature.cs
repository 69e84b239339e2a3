// Stands in for the phone's native LumiaStandbyScreen.APIFeature: the glance screen service's optional features.
namespace LumiaStandbyScreen
{
    public enum APIFeature
    {
        Date,
        AppStatus,
        AppGraphic,
        LockScreenSettings,
        Builtinhardwarelight,
        NightModeColor,
        NightModeHide,
        PanelProperties,
        LCDScalingFix
    }
}
