using System.Runtime;
using System.Runtime.CompilerServices;

namespace com.tortatra.sync.client.engine.engineclient
{
    using PIMException = com.tortatra.sync.client.engine.pim.api.PIMException;
    using IDevice_Abstract = com.tortatra.sync.client.libs.client.device.IDevice_Abstract;
    using TDevicePlatform = com.tortatra.sync.client.libs.client.device.TDevicePlatform;
    using BFile = com.tortatra.sync.device.filesystem.BFile;
    using BFileFilter = com.tortatra.sync.device.filesystem.BFileFilter;
    using BFileLabel = com.tortatra.sync.device.filesystem.BFileLabel;
    using BFileManager = com.tortatra.sync.device.filesystem.BFileManager;

    public struct IDevice_Fields
    {
        /// <summary>
        /// Platform code used for Windows devices.
        /// </summary>
        public static readonly int PLATFORM_WINDOWS = 80;
    }
}
