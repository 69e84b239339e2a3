using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>A device property: a key and its value.</summary>
    public interface IDeviceProperty
    {
        string Key { get; }
        string Value { get; }
    }
}
