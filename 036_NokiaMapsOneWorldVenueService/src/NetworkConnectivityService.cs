using Microsoft.Phone.Net.NetworkInformation;

namespace Nokia.Maps.OneWorld
{
    /// <summary>
    /// Tells whether the maps services can be reached: online while the device has a network.
    /// </summary>
    public class NetworkConnectivityService
    {
        private static readonly NetworkConnectivityService current = new NetworkConnectivityService();

        public enum NetworkMode
        {
            Online,
            Offline
        }

        public static NetworkConnectivityService Current
        {
            get { return current; }
        }

        public NetworkMode CurrentNetworkMode
        {
            get { return DeviceNetworkInformation.IsNetworkAvailable ? NetworkMode.Online : NetworkMode.Offline; }
        }
    }
}
