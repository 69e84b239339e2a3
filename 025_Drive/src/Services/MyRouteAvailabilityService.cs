using System;
using Drive.FrameworkExtensions;
using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// Whether commuting can be used now: supported on the phone, switched on by the user, the app
    /// online and location on (in the app and on the phone).
    /// </summary>
    public class MyRouteAvailabilityService : IMyRouteAvailabilityService
    {
        private readonly IAppSettingsService appSettings;
        private readonly INetworkInfoService network;
        private readonly IPositioningService positioning;

        public event EventHandler<EventArgs<MyRouteAvailabilityState>> AvailabilityStateChanged;

        public MyRouteAvailabilityService(IAppSettingsService appSettings, INetworkInfoService network, IPositioningService positioning)
        {
            this.appSettings = appSettings;
            this.network = network;
            this.positioning = positioning;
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
                : !appSettings.LocationEnabled || !positioning.DeviceLocationSettingEnabled ? MyRouteAvailabilityState.Available_GPSDisabled
                : !appSettings.Online || !network.IsConnectionAvaliable() ? MyRouteAvailabilityState.Available_Offline
                : MyRouteAvailabilityState.FullyAvailable;
            if (state == State) return;
            State = state;
            if (AvailabilityStateChanged != null) AvailabilityStateChanged(this, new EventArgs<MyRouteAvailabilityState>(state));
        }
    }
}
