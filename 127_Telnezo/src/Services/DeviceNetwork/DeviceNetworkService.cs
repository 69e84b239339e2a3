/*
 * Reports whether the phone has any network available, and carries a Notified flag that callers
 * set and read.
 */
using Telnezo.Common.ServicesDefinition.DeviceNetwork;
using Microsoft.Phone.Net.NetworkInformation;

namespace Telnezo.Services.DeviceNetwork
{
    public class DeviceNetworkService : IDeviceNetworkService
    {
        public bool Notified { get; set; }

        public bool IsNetworkAvailable()
        {
            return DeviceNetworkInformation.IsNetworkAvailable;
        }
    }
}
