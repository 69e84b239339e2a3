/*
 * Factory interface, restricted to Notification, that creates one notification from a
 * NotificationType and an accompanying int value.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices {
    [VersionAttribute(0x1000000)]
    [ExclusiveTo(typeof(Notification))]
    [Windows.Foundation.Metadata.GuidAttribute(3014857873, 14027, 23156, 67, 41, 17, 148, 191, 7, 36, 179)]
    interface INotificationFactory {
        Notification CreateNotification(
			[In] NotificationType type, 
			[In] int newValue);
    }
}
