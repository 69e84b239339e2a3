// Stands in for the phone's Microsoft.Phone.Net.NetworkInformation.NameResolutionResult (Microsoft.Phone.dll).
using System.Net;

namespace Microsoft.Phone.Net.NetworkInformation
{
    public sealed class NameResolutionResult
    {
        internal NameResolutionResult(DnsEndPoint requestEndPoint, NetworkInterfaceInfo networkInterface, object asyncState)
        {
            RequestEndPoint = requestEndPoint;
            NetworkInterface = networkInterface;
            AsyncState = asyncState;
        }

        public DnsEndPoint RequestEndPoint { get; private set; }

        public NetworkInterfaceInfo NetworkInterface { get; private set; }

        public object AsyncState { get; private set; }
    }
}
