/*
 * Wraps one key and value pair as a Windows Runtime class that any thread or apartment may use.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices {
    /// <summary>
    /// Activation is declared only through IDevicePropertyFactory, so callers always supply both
    /// the key and its value when creating one.
    /// </summary>
    [Activatable(typeof(IDevicePropertyFactory), 0x1000000)]
	[ThreadingAttribute(ThreadingModel.Both)]
    [MarshalingBehaviorAttribute(Windows.Foundation.Metadata.MarshalingType.Agile)]
    [VersionAttribute(0x1000000)]
    sealed public class DeviceProperty : IDeviceProperty {
        public extern override string ToString();

        public extern DeviceProperty([In] string key, [In] string keyValue);
    }
}
