/*
 * Public Windows Runtime record for one target device in a notification run, built through
 * INotificationDeviceFactory from address, type, night mode flag and notification list.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices {
    /// <summary>
    /// a device for notification sent with NotificationDeviceManager. Is a Device with additional
    /// notification entries
    /// </summary>
    [Activatable(typeof(INotificationDeviceFactory), 0x1000000)]
	[ThreadingAttribute(ThreadingModel.Both)]
    [MarshalingBehaviorAttribute(Windows.Foundation.Metadata.MarshalingType.Agile)]
    [VersionAttribute(0x1000000)]
    sealed public class NotificationDevice : INotificationDevice, INotificationDeviceClass {

        public extern override string ToString();

        /// <summary>
        /// NotificationDispatcher uses an entry's Address to get the IBLEDevice and its DeviceType
        /// to pick a notifier; only the exact string Myrsky gets one, and any other type is
        /// skipped.
        /// </summary>
        public extern NotificationDevice([In] string address, [In] string type, [In] bool nightModeOn, [In] IList<INotification> notifications);

    }
}
