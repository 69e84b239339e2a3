using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Threading.Tasks;
using Drive.FrameworkExtensions;
using Drive.Services.Interfaces;
using Nokia.NMAA;

namespace Drive.Services
{
    /// <summary>
    /// The position the app drives by: the phone's location service, or the positions a route
    /// simulator feeds in (SetSimulatedPosition). It keeps when the fix was lost, and the road the
    /// position is on when the guidance knows it.
    /// </summary>
    public class PositioningService : IPositioningService
    {
        private const string PositionKey = "Positioning.Position";
        private readonly ISimplePositioningService device;
        private readonly IAppSettingsService appSettings;
        private bool simulating;

        public event EventHandler<EventArgs<GeoCoordinate>> PositionChanged;
        public event EventHandler<EventArgs<PositioningStatus>> StatusChanged;

        public PositioningService(ISimplePositioningService device, IAppSettingsService appSettings)
        {
            this.device = device;
            this.appSettings = appSettings;
            device.PositionChanged += (s, e) => { if (!simulating) SetPosition(e.Value); };
            device.StatusChanged += (s, e) => { if (!simulating) SetStatus(e.Value); };
            appSettings.LocationEnabledChanged += (s, e) => { if (Enabled) Start(); else Stop(); };
            GpsLostTime = DateTime.Now;
        }

        public GeoCoordinate Position { get; private set; }
        public PositioningStatus Status { get; private set; }
        public DateTime GpsLostTime { get; private set; }
        public bool GpsReady { get { return Status == PositioningStatus.Ready; } }
        public bool DeviceLocationSettingEnabled { get { return ((SimplePositioningService)device).Permission != GeoPositionPermission.Denied; } }
        public bool Enabled { get { return appSettings.LocationEnabled; } }
        public bool IsOnMotorway { get; set; }
        public bool PositionWithinTunnel { get; set; }
        public string RouteName { get; set; }
        public string RoadName { get; set; }
        public double SpeedLimit { get; set; }
        public bool IsPositionMapMatched { get; set; }

        public void Start()
        {
            if (Enabled)
                device.Start();
        }

        public void Stop()
        {
            device.Stop();
        }

        /// <summary>Feeds a simulated position (null: back to the phone's own).</summary>
        public void SetSimulatedPosition(GeoCoordinate position)
        {
            simulating = position != null;
            if (simulating)
            {
                SetStatus(PositioningStatus.Ready);
                SetPosition(position);
            }
        }

        public void Suspend(IDictionary<string, object> state)
        {
            state.SaveValueTo(PositionKey, Position);
            Stop();
        }

        public void Resume(IDictionary<string, object> state, bool comingFromTombstoning)
        {
            if (comingFromTombstoning && Position == null)
                Position = state.LoadValueFrom<GeoCoordinate>(PositionKey);
            Start();
        }

        /// <summary>The current position, or the first one that comes.</summary>
        public Task<GeoCoordinate> GetPositionAsync()
        {
            if (Position != null)
                return Task.FromResult(Position);
            var source = new TaskCompletionSource<GeoCoordinate>();
            EventHandler<EventArgs<GeoCoordinate>> handler = null;
            handler = (s, e) => { PositionChanged -= handler; source.TrySetResult(e.Value); };
            PositionChanged += handler;
            Start();
            return source.Task;
        }

        private void SetPosition(GeoCoordinate position)
        {
            Position = position;
            if (PositionChanged != null) PositionChanged(this, new EventArgs<GeoCoordinate>(position));
        }

        private void SetStatus(PositioningStatus status)
        {
            if (status == Status) return;
            if (Status == PositioningStatus.Ready) GpsLostTime = DateTime.Now;
            Status = status;
            if (StatusChanged != null) StatusChanged(this, new EventArgs<PositioningStatus>(status));
        }
    }
}
