// Stands in for the accessory framework's IGearCallbackInterface: what an audio accessory reports to its handler.
namespace NokiaFrameworkOBAWinPRT
{
    public interface IGearCallbackInterface
    {
        void BatteryUpdateReceived(string btAddress, uint batteryLevel);

        void OnTalktimeReceived(string btAddress, uint talkTime);

        void OnPlaybackTimeReceived(string btAddress, uint talkTime);

        void OnBluetoothConnectionDropped(string btAddress);

        void OnConnectStatus(string btAddress, int connectionstatus);

        void ReceivedKeyEvent(string btAddress, int key);

        void ChargeNotificationReceived(string btAddress);
    }
}
