using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>Finds which product each device is and tells the callback when all were tried.</summary>
    internal interface IDeviceTypeDetector
    {
        void DetectDevices(IList<IDetectionEntry> devices, IDeviceTypeDetectionCompletedCallback completedCallback);
    }
}
