// Stands in for the phone's Microsoft.Phone.Net.NetworkInformation.DeviceNetworkInformation (Microsoft.Phone.dll):
// fixed plain facts, the host being on Wi-Fi with cellular data off (on mobile data with Wi-Fi off when
// PHONE_NETWORK=cellular; with no network at all when PHONE_NETWORK=none).
using System;
using System.Net;
using System.Threading;

namespace Microsoft.Phone.Net.NetworkInformation
{
    public static class DeviceNetworkInformation
    {
        public static event EventHandler<NetworkNotificationEventArgs> NetworkAvailabilityChanged;

        public static bool IsNetworkAvailable
        {
            get { return NetworkInterfaceInfo.Host != null; }
        }

        public static bool IsWiFiEnabled
        {
            get { return NetworkInterfaceInfo.Host == NetworkInterfaceInfo.HostWiFi; }
        }

        public static bool IsCellularDataEnabled
        {
            get { return NetworkInterfaceInfo.Host == NetworkInterfaceInfo.HostCellular; }
        }

        // The host resolves no names; the callback reports the interface a lookup would go through.
        public static void ResolveHostNameAsync(DnsEndPoint endPoint, NameResolutionCallback callback, object context)
        {
            NameResolutionResult result = new NameResolutionResult(endPoint, NetworkInterfaceInfo.Host, context);
            ThreadPool.QueueUserWorkItem(_ => callback(result));
        }
    }
}
