// Stand-in for the phone's Windows.Networking.Connectivity.IPInformation (Windows Runtime).
namespace Windows.Networking.Connectivity
{
    public sealed class IPInformation
    {
        internal IPInformation(NetworkAdapter adapter)
        {
            NetworkAdapter = adapter;
        }

        public NetworkAdapter NetworkAdapter { get; private set; }
    }
}
