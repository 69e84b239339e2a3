using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>One notification to send: its kind and the value to set.</summary>
    internal interface INotification
    {
        NotificationKind Type { get; }
        int ValueToSet { get; }
    }
}
