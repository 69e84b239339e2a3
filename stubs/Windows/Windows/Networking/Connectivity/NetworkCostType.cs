// Stand-in for the phone's Windows.Networking.Connectivity.NetworkCostType (Windows Runtime).
namespace Windows.Networking.Connectivity
{
    public enum NetworkCostType
    {
        Unknown = 0,
        Unrestricted = 1,
        Fixed = 2,
        Variable = 3
    }
}
