// Stands in for the phone's Microsoft.Devices.DeviceType (Microsoft.Phone.dll).
namespace Microsoft.Devices
{
    public enum DeviceType
    {
        Emulator = 0,
        Device = 1
    }
}
