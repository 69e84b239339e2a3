/*
 * Callback interface a caller implements to learn, through one success flag, that device type
 * detection has finished.
 */
using Nokia.DeviceHub.BackgroundBLEDevices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices {
    [GuidAttribute(2130744265, 12639, 23356, 89, 87, 250, 142, 211, 133, 190, 154)]
    [VersionAttribute(0x1000000)]
    public interface IDeviceTypeDetectionCompletedCallback {
        void DetectionCompleted(bool success);
    }
}
