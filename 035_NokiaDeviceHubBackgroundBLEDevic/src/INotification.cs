/*
 * Defines the public notification categories Windows Runtime callers choose from, plus an internal
 * enum that adds alias names for the same two values.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>
    /// type of notification
    /// </summary>
    [VersionAttribute(0x1000000)]
    public enum NotificationType
    {
        /// <summary>
        /// device battery low notification
        /// </summary>
        BatteryLowNotification = 0,
        /// <summary>
        /// application notification
        /// </summary>
        ApplicationNotification = 1,
        
    };

    /// <summary>
    /// Aliases equal their counterparts: BatteryLow and BatteryLowNotification are 0, DoubleBlink
    /// and ApplicationNotification are 1, so a cast between the enums keeps meaning.
    /// </summary>
    [VersionAttribute(0x1000000)]
    internal enum NotificationKind
    {
        BatteryLowNotification = 0,
        ApplicationNotification = 1,
        BatteryLow = BatteryLowNotification,
        DoubleBlink = ApplicationNotification,
    };

}
