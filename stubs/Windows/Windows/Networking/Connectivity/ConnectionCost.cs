// Stand-in for the phone's Windows.Networking.Connectivity.ConnectionCost (Windows Runtime): a plain unmetered
// link, not roaming and with no data limit.
namespace Windows.Networking.Connectivity
{
    public sealed class ConnectionCost
    {
        internal ConnectionCost()
        {
        }

        public NetworkCostType NetworkCostType { get { return NetworkCostType.Unrestricted; } }
        public bool Roaming { get { return false; } }
        public bool OverDataLimit { get { return false; } }
        public bool ApproachingDataLimit { get { return false; } }
    }
}
