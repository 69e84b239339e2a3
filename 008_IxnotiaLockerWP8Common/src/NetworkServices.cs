using System;
using System.Threading.Tasks;
using Ixnotia.Locker.Events;
using Ixnotia.Locker.Portable;
using Microsoft.Phone.Net.NetworkInformation;
using Windows.Phone.System.Power;

namespace Ixnotia.Locker.WP8.Common
{
    /// <summary>
    /// The phone's connection as a transfer agent needs it. Each agent registers one with its own
    /// rules: a background transfer needs a data connection enabled (Wi-Fi or cellular) and no
    /// battery saver; the resource-intensive agent also needs Wi-Fi. Instance is the registered one.
    /// </summary>
    public class NetworkServices : INetworkConnectionDetector
    {
        private readonly bool _requireBackgroundTransferEnabled;
        private readonly bool _requireAllowedInBackground;
        private readonly bool _requireWiFiConnection;
        private bool _isInternetConnected;

        public NetworkServices(bool requireBackgroundTransferEnabled, bool requireAllowedInBackground, bool requireWiFiConnection)
        {
            _requireBackgroundTransferEnabled = requireBackgroundTransferEnabled;
            _requireAllowedInBackground = requireAllowedInBackground;
            _requireWiFiConnection = requireWiFiConnection;
            Refresh();
        }

        public static NetworkServices Instance
        {
            get { return ServiceLocator.Get<INetworkConnectionDetector>() as NetworkServices; }
        }

        public event EventHandler<ReadOnlyEventArgs<bool>> InternetConnectionChanged;

        public bool IsNetworkAvailable { get; private set; }

        public bool IsWifiConnected { get; private set; }

        public bool IsInternetConnected
        {
            get { return _isInternetConnected; }
            set
            {
                if (_isInternetConnected == value) return;
                _isInternetConnected = value;
                var handler = InternetConnectionChanged;
                if (handler != null) handler(this, new ReadOnlyEventArgs<bool>(value));
            }
        }

        public Task<bool> CheckIsNetworkAvailableAsync(bool refresh)
        {
            if (refresh) Refresh();
            return Task.FromResult(IsNetworkAvailable);
        }

        public Task<bool> CheckIsWiFiConnectedAsync(bool refresh)
        {
            if (refresh) Refresh();
            return Task.FromResult(IsWifiConnected);
        }

        private void Refresh()
        {
            IsNetworkAvailable = DeviceNetworkInformation.IsNetworkAvailable;
            IsWifiConnected = IsNetworkAvailable && NetworkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211;
            IsInternetConnected = IsNetworkAvailable
                && (!_requireBackgroundTransferEnabled || DeviceNetworkInformation.IsWiFiEnabled || DeviceNetworkInformation.IsCellularDataEnabled)
                && (!_requireAllowedInBackground || PowerManager.PowerSavingMode != PowerSavingMode.On)
                && (!_requireWiFiConnection || IsWifiConnected);
        }
    }
}
