/*
 * Factory interface, restricted to NotificationDevice, that builds a target entry from an address,
 * a device type name, a night mode flag and the notifications to send. NotificationDispatcher
 * later uses the address to find the device and the type to pick a notifier.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    [VersionAttribute(0x1000000)]
    [ExclusiveTo(typeof(NotificationDevice))]
    [Windows.Foundation.Metadata.GuidAttribute(1644810163, 28830, 22146, 91, 146, 38, 71, 221, 57, 39, 87)]
    interface INotificationDeviceFactory
    {
        NotificationDevice CreateNotificationDevice(
            [In]            string address,
            [In]            string type,
            [In]            bool nightModeOn,
            [In]            IList<INotification> notifications);

    }
}
