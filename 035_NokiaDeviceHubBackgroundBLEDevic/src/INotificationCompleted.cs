/*
 * Callback a caller passes to NotifyDevices; NotificationDispatcher calls Completed after trying
 * every device, with Success true when at least one device was notified without an exception.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices {
    /// <summary>
    /// callback interface for when device notification sending is completed
    /// </summary>
    [Windows.Foundation.Metadata.GuidAttribute(1754416528, 33864, 22407, 91, 100, 237, 176, 87, 238, 121, 207)]
    [VersionAttribute(0x1000000)]
    public interface INotificationCompleted {
        void Completed([In] INotificationCompletedArgs e);
    }
}
