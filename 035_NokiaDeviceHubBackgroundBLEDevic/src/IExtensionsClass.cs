using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>The runtime class interface of the extensions.</summary>
    public interface IExtensionsClass
    {
    }
}
