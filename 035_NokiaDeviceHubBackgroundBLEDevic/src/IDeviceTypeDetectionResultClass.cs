using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>The runtime class interface of a detection result.</summary>
    public interface IDeviceTypeDetectionResultClass
    {
    }
}
