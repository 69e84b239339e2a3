// Stand-in for the phone's Windows.Networking.Connectivity.NetworkInformation (Windows Runtime): this machine's
// own network interfaces and addresses, from System.Net.NetworkInformation.
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Windows.Networking.Connectivity
{
    public static class NetworkInformation
    {
        private static NetworkStatusChangedEventHandler _changed;

        // Raised when this machine's network addresses change.
        public static event NetworkStatusChangedEventHandler NetworkStatusChanged
        {
            add
            {
                if (_changed == null)
                {
                    NetworkChange.NetworkAddressChanged += OnAddressChanged;
                }
                _changed += value;
            }
            remove
            {
                _changed -= value;
                if (_changed == null)
                {
                    NetworkChange.NetworkAddressChanged -= OnAddressChanged;
                }
            }
        }

        public static IReadOnlyList<HostName> GetHostNames()
        {
            List<HostName> names = new List<HostName>();
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus != OperationalStatus.Up)
                {
                    continue;
                }
                IPInformation information = new IPInformation(new NetworkAdapter(IanaType(adapter.NetworkInterfaceType)));
                foreach (UnicastIPAddressInformation address in adapter.GetIPProperties().UnicastAddresses)
                {
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork || address.Address.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        names.Add(new HostName(address.Address.ToString(), information));
                    }
                }
            }
            return names;
        }

        // The interface that is up and has a gateway (the way out to the internet), else null (also when
        // PHONE_NETWORK=none: the phone has no network).
        public static ConnectionProfile GetInternetConnectionProfile()
        {
            if (global::System.Environment.GetEnvironmentVariable("PHONE_NETWORK") == "none")
            {
                return null;
            }
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus != OperationalStatus.Up || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                if (adapter.GetIPProperties().GatewayAddresses.Count > 0)
                {
                    return new ConnectionProfile(adapter.Name, NetworkConnectivityLevel.InternetAccess);
                }
            }
            return null;
        }

        private static uint IanaType(NetworkInterfaceType type)
        {
            switch (type)
            {
                case NetworkInterfaceType.Wireless80211:
                    return 71;
                case NetworkInterfaceType.Loopback:
                    return 24;
                case NetworkInterfaceType.Wwanpp:
                    return 243;
                case NetworkInterfaceType.Wwanpp2:
                    return 244;
                case NetworkInterfaceType.Ethernet:
                    return 6;
                default:
                    return (uint)type;
            }
        }

        private static void OnAddressChanged(object sender, global::System.EventArgs e)
        {
            NetworkStatusChangedEventHandler handler = _changed;
            if (handler != null)
            {
                handler(null);
            }
        }
    }
}
