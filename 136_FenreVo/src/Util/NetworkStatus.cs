/*
 * Tracks whether a network is available as a NETWORKSTATUS value. UpdateConnectivityLevel
 * subscribes once to the platform's NetworkStatusChanged event, then checks
 * NetworkInterface.GetIsNetworkAvailable. The event handler calls UpdateConnectivityLevel again,
 * so later changes refresh Status without further calls. The finalizer removes the subscription.
 */
using System;
using System.Net.NetworkInformation;
using FenreVo.Common;

namespace FenreVo.Util
{
    public class NetworkStatus : BindableBase
    {
        private NETWORKSTATUS _status;
        /// <summary>
        /// Keeps the handler from being added more than once, since each event callback re-enters
        /// UpdateConnectivityLevel.
        /// </summary>
        private bool _registeredNetworkStatusNotif;
        private global::Windows.Networking.Connectivity.NetworkStatusChangedEventHandler networkStatusCallback;

        ~NetworkStatus()
        {
            global::Windows.Networking.Connectivity.NetworkInformation.NetworkStatusChanged -= networkStatusCallback;
        }

        public NETWORKSTATUS Status
        {
            get { return _status; }
            set
            {
                if (!_status.Equals(value))
                {
                    this.SetProperty(ref this._status, value);
                }
            }
        }

        public void UpdateConnectivityLevel()
        {
            try
            {
                if (!_registeredNetworkStatusNotif)
                {
                    // Kept in a field so the finalizer can remove this same delegate instance.
                    networkStatusCallback = new global::Windows.Networking.Connectivity.NetworkStatusChangedEventHandler(OnNetworkStatusChange);
                    global::Windows.Networking.Connectivity.NetworkInformation.NetworkStatusChanged += networkStatusCallback;
                    _registeredNetworkStatusNotif = true;
                }

                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    Status = NETWORKSTATUS.INTERNET_STANDARD;
                }
                else
                {
                    Status = NETWORKSTATUS.NOT_CONNECTED;
                }
            }
            catch (Exception e)
            {
                // Any failure, including during registration, is reported as not connected;
                // registration is retried on the next call if it failed.
                Status = NETWORKSTATUS.NOT_CONNECTED;
            }
        }

        private async void OnNetworkStatusChange(object sender)
        {
            UpdateConnectivityLevel();
        }
    }
}
