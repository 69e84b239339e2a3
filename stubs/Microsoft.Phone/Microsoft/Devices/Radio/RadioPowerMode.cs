// Stands in for the phone's Microsoft.Devices.Radio.RadioPowerMode (Microsoft.Phone.dll).
namespace Microsoft.Devices.Radio
{
    public enum RadioPowerMode
    {
        On = 0,
        Off = 1
    }
}
