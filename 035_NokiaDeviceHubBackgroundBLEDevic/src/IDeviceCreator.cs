/*
 * Maps an address to an IBLEDevice; NotificationDispatcher skips any address that yields null.
 */
namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    internal interface IDeviceCreator
    {
        IBLEDevice GetDevice(string address);
    }
}
