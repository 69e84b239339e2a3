/*
 * Answers questions about the phone's network state by querying the device network APIs afresh on
 * each call, and turns the platform's availability notifications into events raised on the UI
 * thread. Checking availability also refreshes a cached flag that callers can read cheaply; the
 * constructor fills that flag and subscribes to notifications. On each notification the service
 * first compares the roaming state with the one last seen, raising RoamingStarted or
 * RoamingFinished, and then forwards the notification.
 */
namespace Drive.Services
{
    using System;
    using System.Linq;
    using Drive.Services.Interfaces;
    using Microsoft.Phone.Net.NetworkInformation;
    using System.Windows;

    public class NetworkInfoService : INetworkInfoService
    {
        #region Public Methods and Events

        public event EventHandler<EventArgs> RoamingStarted;

        public event EventHandler<EventArgs> RoamingFinished;

        public event EventHandler<NetworkNotificationEventArgs> NetworkAvailabilityChanged;

        public NetworkInfoService()
        {
            SetupConnectivityListeners();
            this.isConnectionAvailableCached = IsConnectionAvaliable();
        }

        public NetworkInterfaceSubType CurrentConnectionType()
        {
            NetworkInterfaceList NetworkInterfaceList = new NetworkInterfaceList();
            // Returns the subtype of the first connected interface of any kind, not only WiFi, or
            // Unknown when none is connected.
            NetworkInterfaceInfo wifiInterfaceInfo = NetworkInterfaceList.FirstOrDefault(netInterface => netInterface.InterfaceState == ConnectState.Connected);
            if(wifiInterfaceInfo == null)
            {
                return NetworkInterfaceSubType.Unknown;
            }
            return wifiInterfaceInfo.InterfaceSubtype;
        }

        public bool HasWifiConnection()
        {
            NetworkInterfaceList NetworkInterfaceList = new NetworkInterfaceList();
            var wifiNetInterface =
                NetworkInterfaceList.Any(
                    netInterface =>
                    netInterface.InterfaceSubtype == NetworkInterfaceSubType.WiFi
                    && netInterface.InterfaceState == ConnectState.Connected);

            return wifiNetInterface;
        }

        public bool IsConnectionAvaliable()
        {
            // Network access counts only when some data path is enabled or connected and the
            // platform reports the network as available; each call overwrites the cache.
            isConnectionAvailableCached = IsConnectionEnabled() && DeviceNetworkInformation.IsNetworkAvailable;
            return isConnectionAvailableCached;
        }

        /// <summary>
        /// Returns the last computed availability without querying the device, so the result can
        /// lag behind the real state until IsConnectionAvaliable runs again.
        /// </summary>
        public bool IsConnectionAvailableCached()
        {
            return isConnectionAvailableCached;
        }

        public bool IsConnectionEnabled()
        {
            var dataInterfaces = HasConnectedDataInterfaces();

            // Any one of these is enough: cellular data on, WiFi on, or a connected real
            // interface.
            return DeviceNetworkInformation.IsCellularDataEnabled || DeviceNetworkInformation.IsWiFiEnabled || dataInterfaces;
        }

        public bool IsRoaming()
        {
            NetworkInterfaceList NetworkInterfaceList = new NetworkInterfaceList();
            // Any interface marked as roaming makes the device count as roaming. The result is
            // remembered so that CheckRoaming can detect a change.
            var isRoaming = NetworkInterfaceList.Any(i => i.Characteristics == NetworkCharacteristics.Roaming);
            lastRoamingState = isRoaming;
            return isRoaming;
        }

        public bool IsAirplaneMode()
        {
            NetworkInterfaceList NetworkInterfaceList = new NetworkInterfaceList();
            var hasInterfaces =
                NetworkInterfaceList.Any(
                    netInterface =>
                    netInterface.InterfaceSubtype != NetworkInterfaceSubType.Unknown
                    && netInterface.InterfaceSubtype != NetworkInterfaceSubType.Desktop_PassThru);

            // Returns true only when real interfaces exist and cellular data, WiFi and network
            // availability are all off.
            return hasInterfaces && DeviceNetworkInformation.IsCellularDataEnabled == false
                   && DeviceNetworkInformation.IsWiFiEnabled == false
                   && DeviceNetworkInformation.IsNetworkAvailable == false;
        }

        #endregion

        #region Private Variables

        private bool lastRoamingState;
        private bool lastConnectionAvailableState;
        private bool isConnectionAvailableCached;

        #endregion

        #region Private Functions

        private bool HasConnectedDataInterfaces()
        {
            NetworkInterfaceList NetworkInterfaceList = new NetworkInterfaceList();

            var hasInterfaces =
                NetworkInterfaceList.Any(
                    netInterface =>
                    netInterface.InterfaceSubtype != NetworkInterfaceSubType.Unknown
                    && netInterface.InterfaceSubtype != NetworkInterfaceSubType.Desktop_PassThru
                    && netInterface.InterfaceState == ConnectState.Connected);

            return hasInterfaces;
        }

        private void SetupConnectivityListeners()
        {
            lastConnectionAvailableState = IsConnectionAvaliable();
            DeviceNetworkInformation.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
        }

        private void OnNetworkAvailabilityChanged(object sender, NetworkNotificationEventArgs e)
        {
            // The work is posted to the UI dispatcher, so the roaming events and the forwarded
            // notification reach subscribers on the UI thread.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                                                      {
                                                          //Perform actual roaming check only when we are possibly connected
                                                          CheckRoaming(e);

                                                          if(NetworkAvailabilityChanged != null)
                                                          {
                                                              NetworkAvailabilityChanged(this, e);
                                                          }
                                                      });
        }

        private void CheckRoaming(NetworkNotificationEventArgs e)
        {
            // This call also refreshes the cached availability.
            var connectionIsAvailable = IsConnectionAvaliable();

            if(connectionIsAvailable)
            {
                // Events fire only on a change. A previous state of false and a new state of true
                // raises RoamingStarted, true then false raises RoamingFinished, and equal states
                // raise nothing.
                var previousState = lastRoamingState;
                var newState = IsRoaming();

                if(newState && !previousState && RoamingStarted != null)
                {
                    RoamingStarted(this, new EventArgs());
                }
                else if(previousState && !newState && RoamingFinished != null)
                {
                    RoamingFinished(this, new EventArgs());
                }
            }
        }

        #endregion
    }
}
