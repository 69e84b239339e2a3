using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>The runtime class interface of a notification.</summary>
    public interface INotificationClass
    {
    }
}
