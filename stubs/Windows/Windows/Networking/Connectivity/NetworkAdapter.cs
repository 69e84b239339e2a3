// Stand-in for the phone's Windows.Networking.Connectivity.NetworkAdapter (Windows Runtime): one of this machine's network interfaces.
namespace Windows.Networking.Connectivity
{
    public sealed class NetworkAdapter
    {
        internal NetworkAdapter(uint ianaInterfaceType)
        {
            IanaInterfaceType = ianaInterfaceType;
        }

        // The IANA ifType: 6 Ethernet, 24 loopback, 71 IEEE 802.11, 243/244 mobile broadband.
        public uint IanaInterfaceType { get; private set; }
    }
}
