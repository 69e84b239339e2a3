using Microsoft.Phone.Net.NetworkInformation;

namespace Valraria.InfraStructure
{
    /// <summary>
    /// Whether the phone has a data connection to reach the service with.
    /// </summary>
    public static class NetworkAvailability
    {
        public static bool IsNetworkAvailable
        {
            get { return DeviceNetworkInformation.IsNetworkAvailable; }
        }
    }
}
