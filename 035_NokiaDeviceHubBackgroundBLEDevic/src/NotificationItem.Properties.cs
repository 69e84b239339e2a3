using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    internal sealed partial class NotificationItem
    {
        public NotificationKind Type { get; private set; }
        public int ValueToSet { get; private set; }
    }
}
