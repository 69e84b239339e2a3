/*
 * Internal contract for delivering what an INotificationDevice describes to its IBLEDevice;
 * NotificationDispatcher awaits one call per device.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Devices;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    internal interface INotifier
    {
        Task NotifyDevice(IBLEDevice device, INotificationDevice deviceInfo);
    }
}
