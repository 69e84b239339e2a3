using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>Sends notifications to devices and tells the callback when all were tried.</summary>
    internal interface INotificationDeviceManager
    {
        void NotifyDevices(IList<INotificationDevice> devices, INotificationCompleted completedCallback);
    }
}
