// Stands in for the phone's Microsoft.Devices.Environment (Microsoft.Phone.dll): the host counts as a
// device, not the emulator.
namespace Microsoft.Devices
{
    public static class Environment
    {
        public static DeviceType DeviceType
        {
            get { return DeviceType.Device; }
        }
    }
}
