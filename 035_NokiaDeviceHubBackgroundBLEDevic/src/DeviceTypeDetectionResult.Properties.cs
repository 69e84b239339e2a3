using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    internal sealed partial class DeviceTypeDetectionResult
    {
        public bool Detected { get; set; }
        public string Type { get; set; }
        public List<DeviceProperty2> Properties { get; private set; }
    }
}
