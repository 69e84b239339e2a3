// Stand-in for the phone's Windows.Networking.Connectivity.ConnectionProfile (Windows Runtime): one of this
// machine's network connections; its cost is that of a plain unmetered link.
namespace Windows.Networking.Connectivity
{
    public sealed class ConnectionProfile
    {
        private readonly NetworkConnectivityLevel level;

        internal ConnectionProfile(string profileName, NetworkConnectivityLevel level)
        {
            ProfileName = profileName;
            this.level = level;
        }

        public string ProfileName { get; private set; }

        public NetworkConnectivityLevel GetNetworkConnectivityLevel()
        {
            return level;
        }

        public ConnectionCost GetConnectionCost()
        {
            return new ConnectionCost();
        }
    }
}
