// Stand-in for the phone's Windows.Devices.Bluetooth.GenericAttributeProfile.GattClientCharacteristicConfigurationDescriptorValue (Windows Runtime).
namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattClientCharacteristicConfigurationDescriptorValue
    {
        None = 0,
        Notify = 1,
        Indicate = 2
    }
}
