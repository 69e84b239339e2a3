/*
 * Builds a device notification record by storing a device address, a device type string, a
 * night-mode flag and a list of notifications in the properties of this partial class.
 */
using System.Collections.Generic;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Diagnostics;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    internal sealed partial class DeviceNotificationInfo : INotificationDevice, INotificationDeviceClass
    {
        public DeviceNotificationInfo(string address, string type, bool nightModeOn, IList<INotification> notifications)
        {
            Address = address;
            DeviceType = type;
            IsNightMode = nightModeOn;
            Notifications = notifications;
        }
    }
}
