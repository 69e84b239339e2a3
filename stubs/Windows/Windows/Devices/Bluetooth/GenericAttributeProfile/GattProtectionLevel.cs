// Stand-in for the phone's Windows.Devices.Bluetooth.GenericAttributeProfile.GattProtectionLevel (Windows Runtime).
namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattProtectionLevel
    {
        Plain = 0,
        AuthenticationRequired = 1,
        EncryptionRequired = 2,
        EncryptionAndAuthenticationRequired = 3
    }
}
