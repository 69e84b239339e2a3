using System;
using System.Device.Location;
using System.Windows.Threading;
using Drive.Services.Interfaces;
using Drive.Utils;
using Nokia.NMAA;

namespace Drive.Services
{
    /// <summary>
    /// Drives a route for a demonstration: once a second the position moves along the route's
    /// geometry at the route's speed (its length over its duration), heading along the leg.
    /// </summary>
    public class RoutePositioningSimulator : IRoutePositioningSimulator
    {
        private readonly PositioningService positioning;
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private IRoute route;
        private double travelled;

        public RoutePositioningSimulator(PositioningService positioning)
        {
            this.positioning = positioning;
            timer.Tick += (s, e) => Step();
        }

        public bool IsRunning { get { return timer.IsEnabled; } }

        public void Start(IRoute route)
        {
            this.route = route;
            travelled = 0;
            Step();
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
            positioning.SetSimulatedPosition(null);
        }

        private void Step()
        {
            double speed = route.Duration > 0 ? route.Length / route.Duration : 13.9;
            GeoCoordinate position = PositionAt(travelled, speed);
            positioning.SetSimulatedPosition(position);
            if (travelled >= route.Length)
            {
                timer.Stop();
                return;
            }
            travelled = Math.Min(route.Length, travelled + speed * timer.Interval.TotalSeconds);
        }

        /// <summary>The point the given metres along the route.</summary>
        private GeoCoordinate PositionAt(double metres, double speed)
        {
            var points = route.Geometry;
            for (int i = 1; i < points.Count; i++)
            {
                double leg = GeoHelper.GetPreciseDistanceBetween(points[i - 1], points[i]);
                double bearing = GeoHelper.GetAngleBetween(points[i - 1], points[i]);
                if (metres <= leg || i == points.Count - 1)
                {
                    var p = GeoHelper.GetCoordinatesByDistance(points[i - 1], bearing, Math.Min(metres, leg));
                    return new GeoCoordinate(p.Latitude, p.Longitude) { Course = bearing, Speed = metres < route.Length ? speed : 0 };
                }
                metres -= leg;
            }
            return points.Count > 0 ? GeoHelper.ToSystemCoordinates(points[0]) : null;
        }
    }
}
