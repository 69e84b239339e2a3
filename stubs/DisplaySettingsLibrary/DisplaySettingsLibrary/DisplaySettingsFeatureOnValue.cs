// Stands in for the phone's native DisplaySettingsLibrary.DisplaySettingsFeatureOnValue: a feature's off (default) state.
namespace DisplaySettingsLibrary
{
    public enum DisplaySettingsFeatureOnValue
    {
        DisabledDefault = 0
    }
}
