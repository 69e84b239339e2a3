using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices {
    /// <summary>
    /// notification to be sent to some device. One notification can have only one notification
    /// type associated. For multiple notification types to be associated devices, create
    /// a notification instance per notification type.
    /// </summary>
    [Activatable(typeof(INotificationFactory), 0x1000000)]
	[ThreadingAttribute(ThreadingModel.Both)]
    [MarshalingBehaviorAttribute(Windows.Foundation.Metadata.MarshalingType.Agile)]
    [VersionAttribute(0x1000000)]
    sealed public class Notification : INotification, INotificationClass {

        public extern override string ToString();

        /// <summary>
        /// One instance carries one notification type; newValue is the value sent with that type.
        /// Create several instances for several types.
        /// </summary>
        public extern Notification([In] NotificationType type, [In] int newValue);

    }
}
