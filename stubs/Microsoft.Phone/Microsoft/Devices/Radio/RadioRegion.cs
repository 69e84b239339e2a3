// Stands in for the phone's Microsoft.Devices.Radio.RadioRegion (Microsoft.Phone.dll).
namespace Microsoft.Devices.Radio
{
    public enum RadioRegion
    {
        UnitedStates = 0,
        Japan = 1,
        Europe = 2
    }
}
