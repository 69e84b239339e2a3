/*
 * Creates a notification item that pairs a notification kind with an integer value to set, and
 * stores both in the Type and ValueToSet properties of this partial class.
 */
using System;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Diagnostics;
using Windows.Storage;
using Windows.UI.Xaml.Interop;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    internal sealed partial class NotificationItem : INotification, INotificationClass
    {
        public NotificationItem(NotificationKind type, int newValue)
        {
            Type = type;
            ValueToSet = newValue;
        }
    }
}
