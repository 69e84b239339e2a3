using System;
using System.Device.Location;
using Drive.FrameworkExtensions;
using Drive.Services.Interfaces;
using Nokia.NMAA;

namespace Drive.Services
{
    /// <summary>
    /// The phone's position from its location service (GeoCoordinateWatcher).
    /// </summary>
    public class SimplePositioningService : ISimplePositioningService
    {
        private readonly GeoCoordinateWatcher watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.High);

        public event EventHandler<EventArgs<GeoCoordinate>> PositionChanged;
        public event EventHandler<EventArgs<PositioningStatus>> StatusChanged;

        public SimplePositioningService()
        {
            watcher.PositionChanged += (s, e) =>
            {
                Position = e.Position.Location;
                if (PositionChanged != null) PositionChanged(this, new EventArgs<GeoCoordinate>(Position));
            };
            watcher.StatusChanged += (s, e) =>
            {
                Status = e.Status == GeoPositionStatus.Ready ? PositioningStatus.Ready
                    : e.Status == GeoPositionStatus.Initializing ? PositioningStatus.Initializing
                    : e.Status == GeoPositionStatus.NoData ? PositioningStatus.NoData : PositioningStatus.Disabled;
                if (StatusChanged != null) StatusChanged(this, new EventArgs<PositioningStatus>(Status));
            };
        }

        public GeoCoordinate Position { get; protected set; }
        public PositioningStatus Status { get; protected set; }
        /// <summary>Whether the phone's location setting lets the app have its position.</summary>
        public GeoPositionPermission Permission { get { return watcher.Permission; } }

        public void Start()
        {
            watcher.Start();
        }

        public void Stop()
        {
            watcher.Stop();
        }
    }
}
