// Stand-in for the phone's Windows.Devices.Bluetooth.GenericAttributeProfile.GattWriteOption (Windows Runtime).
namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattWriteOption
    {
        WriteWithResponse = 0,
        WriteWithoutResponse = 1
    }
}
