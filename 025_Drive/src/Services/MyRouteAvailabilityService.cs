using System;
using Drive.FrameworkExtensions;
using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// Whether commuting can be used now: supported on the phone, switched on by the user, the app
    /// online and location on.
    /// </summary>
    public class MyRouteAvailabilityService : IMyRouteAvailabilityService
    {
        private readonly IAppSettingsService appSettings;
        private readonly INetworkInfoService network;

        public event EventHandler<EventArgs<MyRouteAvailabilityState>> AvailabilityStateChanged;

        public MyRouteAvailabilityService(IAppSettingsService appSettings, INetworkInfoService network)
        {
            this.appSettings = appSettings;
            this.network = network;
            appSettings.OnlineChanged += (s, e) => ExecuteAvailabilityCheck();
            appSettings.LocationEnabledChanged += (s, e) => ExecuteAvailabilityCheck();
            appSettings.MyRouteUserEnabledChanged += (s, e) => ExecuteAvailabilityCheck();
            ExecuteAvailabilityCheck();
        }

        public MyRouteAvailabilityState State { get; private set; }
        public bool IsSupported { get { return true; } }
        public bool IsEnabled { get { return IsSupported && appSettings.MyRouteUserEnabled; } }
        public bool CanStartCommuting { get { return State == MyRouteAvailabilityState.FullyAvailable; } }

        public void ExecuteAvailabilityCheck()
        {
            var state = !IsEnabled ? MyRouteAvailabilityState.Unavailable
                : !appSettings.LocationEnabled ? MyRouteAvailabilityState.Available_GPSDisabled
                : !appSettings.Online || !network.IsConnectionAvaliable() ? MyRouteAvailabilityState.Available_Offline
                : MyRouteAvailabilityState.FullyAvailable;
            if (state == State) return;
            State = state;
            if (AvailabilityStateChanged != null) AvailabilityStateChanged(this, new EventArgs<MyRouteAvailabilityState>(state));
        }
    }
}
