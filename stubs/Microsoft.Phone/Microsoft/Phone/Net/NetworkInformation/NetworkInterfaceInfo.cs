// Stands in for the phone's Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceInfo (Microsoft.Phone.dll).
namespace Microsoft.Phone.Net.NetworkInformation
{
    public sealed class NetworkInterfaceInfo
    {
        internal NetworkInterfaceInfo(string name, NetworkInterfaceType type, NetworkInterfaceSubType subtype)
        {
            InterfaceName = name;
            InterfaceType = type;
            InterfaceSubtype = subtype;
            InterfaceState = ConnectState.Connected;
            Characteristics = NetworkCharacteristics.None;
        }

        // The host's one network: a connected Wi-Fi interface that is not roaming.
        internal static readonly NetworkInterfaceInfo HostWiFi =
            new NetworkInterfaceInfo("wlan0", NetworkInterfaceType.Wireless80211, NetworkInterfaceSubType.WiFi);

        // The phone's mobile data, when PHONE_NETWORK=cellular: Wi-Fi is then off.
        internal static readonly NetworkInterfaceInfo HostCellular =
            new NetworkInterfaceInfo("rmnet0", NetworkInterfaceType.MobileBroadbandGsm, NetworkInterfaceSubType.Cellular_3G);

        // The Wi-Fi interface switched off, when PHONE_NETWORK=none.
        internal static readonly NetworkInterfaceInfo HostOff =
            new NetworkInterfaceInfo("wlan0", NetworkInterfaceType.Wireless80211, NetworkInterfaceSubType.WiFi) { InterfaceState = ConnectState.Disconnected };

        // The network the phone is on; null when PHONE_NETWORK=none (no network: Wi-Fi and mobile data both off).
        internal static NetworkInterfaceInfo Host
        {
            get
            {
                string network = System.Environment.GetEnvironmentVariable("PHONE_NETWORK");
                return network == "cellular" ? HostCellular : network == "none" ? null : HostWiFi;
            }
        }

        public string InterfaceName { get; private set; }

        public NetworkInterfaceType InterfaceType { get; private set; }

        public NetworkInterfaceSubType InterfaceSubtype { get; private set; }

        public ConnectState InterfaceState { get; private set; }

        public NetworkCharacteristics Characteristics { get; private set; }
    }
}
