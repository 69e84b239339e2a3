using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    internal sealed partial class DeviceNotificationInfo
    {
        public string Address { get; private set; }
        public string DeviceType { get; private set; }
        public bool IsNightMode { get; private set; }
        public IList<INotification> Notifications { get; private set; }

        /// <summary>The device's saved properties (its light intensity and the like); none unless set.</summary>
        public IProperties Properties { get; set; }
    }
}
