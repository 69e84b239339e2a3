using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>The outcome of a notification run: whether any device was notified.</summary>
    public interface INotificationCompletedArgs
    {
        bool Success { get; }
    }
}
