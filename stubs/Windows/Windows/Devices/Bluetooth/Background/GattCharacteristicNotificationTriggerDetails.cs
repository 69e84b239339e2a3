// Stand-in for the phone's Windows.Devices.Bluetooth.Background.GattCharacteristicNotificationTriggerDetails
// (Windows Runtime); present so the parts' using directive for this namespace resolves.
namespace Windows.Devices.Bluetooth.Background
{
    public sealed class GattCharacteristicNotificationTriggerDetails
    {
        private GattCharacteristicNotificationTriggerDetails()
        {
        }
    }
}
