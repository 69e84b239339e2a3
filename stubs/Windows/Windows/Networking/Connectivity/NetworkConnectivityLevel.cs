// Stand-in for the phone's Windows.Networking.Connectivity.NetworkConnectivityLevel (Windows Runtime).
namespace Windows.Networking.Connectivity
{
    public enum NetworkConnectivityLevel
    {
        None = 0,
        LocalAccess = 1,
        ConstrainedInternetAccess = 2,
        InternetAccess = 3
    }
}
