// Stands in for the phone's Microsoft.Phone.Net.NetworkInformation.NetworkInterface (Microsoft.Phone.dll).
namespace Microsoft.Phone.Net.NetworkInformation
{
    public static class NetworkInterface
    {
        public static NetworkInterfaceType NetworkInterfaceType
        {
            get { return NetworkInterfaceInfo.Host == null ? NetworkInterfaceType.None : NetworkInterfaceInfo.Host.InterfaceType; }
        }

        public static bool GetIsNetworkAvailable()
        {
            return DeviceNetworkInformation.IsNetworkAvailable;
        }
    }
}
