/*
 * Public activatable argument object, built with no parameters, for reporting a notification run
 * to INotificationCompleted.Completed. NotificationDispatcher does not use it; it passes its own
 * private nested type of the same name.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices {
    /// <summary>
    /// notification message completion argument
    /// </summary>
    [Activatable(0x1000000)]
	[ThreadingAttribute(ThreadingModel.Both)]
    [MarshalingBehaviorAttribute(Windows.Foundation.Metadata.MarshalingType.Agile)]
    [VersionAttribute(0x1000000)]
    sealed public class NotificationCompletedArgs : INotificationCompletedArgs, INotificationCompletedArgsClass
    {
        public extern NotificationCompletedArgs();

        public extern override string ToString();

    }
}
