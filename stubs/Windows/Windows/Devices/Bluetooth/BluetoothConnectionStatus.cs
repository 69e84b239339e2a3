// Stand-in for the phone's Windows.Devices.Bluetooth.BluetoothConnectionStatus (Windows Runtime).
namespace Windows.Devices.Bluetooth
{
    public enum BluetoothConnectionStatus
    {
        Disconnected = 0,
        Connected = 1
    }
}
