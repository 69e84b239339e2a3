using System;
using Drive.FrameworkExtensions;
using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// The speed band the car is in (0: standing or under 30 km/h, 1: town, 2: road, 3: over 90 km/h),
    /// from the position's speed; the map zooms by it.
    /// </summary>
    public class SpeedLevelService : ISpeedLevelService
    {
        private static readonly double[] Limits = { 30 / 3.6, 60 / 3.6, 90 / 3.6 };
        private readonly IPositioningService positioning;

        public event EventHandler<EventArgs> SpeedLevelChanged;

        public SpeedLevelService(IPositioningService positioning)
        {
            this.positioning = positioning;
        }

        public int CurrentLevel { get; private set; }

        public void Start()
        {
            positioning.PositionChanged += OnPositionChanged;
        }

        public void Stop()
        {
            positioning.PositionChanged -= OnPositionChanged;
        }

        private void OnPositionChanged(object sender, EventArgs<System.Device.Location.GeoCoordinate> e)
        {
            double speed = e.Value == null || double.IsNaN(e.Value.Speed) ? 0 : e.Value.Speed;
            int level = 0;
            while (level < Limits.Length && speed >= Limits[level]) level++;
            if (level == CurrentLevel) return;
            CurrentLevel = level;
            if (SpeedLevelChanged != null) SpeedLevelChanged(this, EventArgs.Empty);
        }
    }
}
