// Stand-in for the phone's Windows.Networking.HostName (Windows Runtime): a host name or address of this machine.
using Windows.Networking.Connectivity;

namespace Windows.Networking
{
    public sealed class HostName
    {
        public HostName(string hostName)
        {
            DisplayName = hostName;
        }

        internal HostName(string address, IPInformation information)
        {
            DisplayName = address;
            IPInformation = information;
        }

        public string DisplayName { get; private set; }

        public IPInformation IPInformation { get; private set; }
    }
}
