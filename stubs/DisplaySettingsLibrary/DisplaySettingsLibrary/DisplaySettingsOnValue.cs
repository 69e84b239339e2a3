// Stands in for the phone's native DisplaySettingsLibrary.DisplaySettingsOnValue: whether the settings app is open.
namespace DisplaySettingsLibrary
{
    public enum DisplaySettingsOnValue
    {
        AppOff = 0,
        AppOn = 1
    }
}
