// Stand-in for the phone's Windows.Devices.Bluetooth.GenericAttributeProfile.GattCommunicationStatus (Windows Runtime).
namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattCommunicationStatus
    {
        Success = 0,
        Unreachable = 1
    }
}
