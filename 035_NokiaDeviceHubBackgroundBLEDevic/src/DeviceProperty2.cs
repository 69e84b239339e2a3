using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;


namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>
    /// Concrete implementation of IDeviceProperty.
    /// </summary>
    internal sealed class DeviceProperty2 : IDeviceProperty
    {
        /// <summary>
        /// Creates new instance of device property.
        /// </summary>
        /// <param name="key">Property key</param>
        /// <param name="keyValue">Property value</param>
        public DeviceProperty2 (string key, string keyValue)
        {
            // Both values are fixed after construction because the setters are private.
            this.Key = key;
            this.Value = keyValue;
        }

        public string Key { get; private set; }

        public string Value { get; private set; }
    }
}
