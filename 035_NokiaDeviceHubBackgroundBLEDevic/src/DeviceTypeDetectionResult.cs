using System.Collections.Generic;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>
    /// Concrete inplementation of a result of device type detection
    /// </summary>
    internal sealed partial class DeviceTypeDetectionResult : IDeviceTypeDetectionResultClass
    {
        /// <summary>
        /// Contructs detected device result
        /// </summary>
        public DeviceTypeDetectionResult ()
        {
            // A result is created only for a match, so it starts out flagged as detected.
            Detected = true;
            // Starts empty, never null, so callers can add to it and iterate it without a null
            // check.
            Properties = new List<DeviceProperty2>();
        }
    }
}
