using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>
    /// A device to notify: where it is, its type, whether night mode is on, the notifications to send and its saved
    /// properties.
    /// </summary>
    internal interface INotificationDevice
    {
        string Address { get; }
        string DeviceType { get; }
        bool IsNightMode { get; }
        IList<INotification> Notifications { get; }
        IProperties Properties { get; }
    }
}
