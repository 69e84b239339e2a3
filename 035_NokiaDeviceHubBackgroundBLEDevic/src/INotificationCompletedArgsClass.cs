using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>The runtime class interface of the completion arguments.</summary>
    public interface INotificationCompletedArgsClass
    {
    }
}
