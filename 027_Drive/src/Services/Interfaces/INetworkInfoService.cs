/*
 * Contract for a network status source. It raises change events for availability and roaming, and
 * answers on-demand queries about the current connection, its type and the radio modes.
 */
using System;
using Microsoft.Phone.Net.NetworkInformation;

namespace Drive.Services.Interfaces
{
    public interface INetworkInfoService
    {
        event EventHandler<NetworkNotificationEventArgs> NetworkAvailabilityChanged;

        event EventHandler<EventArgs> RoamingFinished;

        event EventHandler<EventArgs> RoamingStarted;

        NetworkInterfaceSubType CurrentConnectionType();

        bool HasWifiConnection();

        bool IsConnectionAvaliable();

        bool IsConnectionAvailableCached();

        bool IsConnectionEnabled();

        bool IsRoaming();

        bool IsAirplaneMode();
    }
}
