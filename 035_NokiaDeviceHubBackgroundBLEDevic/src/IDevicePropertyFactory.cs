/*
 * Factory interface, restricted to DeviceProperty, through which Windows Runtime callers build a
 * property from a key string and its value string.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices {
    [VersionAttribute(0x1000000)]
    [ExclusiveTo(typeof(DeviceProperty))]
    [Windows.Foundation.Metadata.GuidAttribute(3525631713, 54602, 23770, 95, 46, 3, 154, 197, 196, 155, 249)]
    interface IDevicePropertyFactory {
        DeviceProperty CreateDeviceProperty(
			[In] string key, 
			[In] string keyValue);
    }
}
