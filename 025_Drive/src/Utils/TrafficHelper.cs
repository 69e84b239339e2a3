/*
 * Extension helpers that turn traffic events on a route into speed limits and delays, and that
 * sample a route's geometry into vicinity circles. A road element's speed limit is the lowest
 * nonzero limit among the events that lie along it and on the route, in km/h. Its delay is how far
 * the time at that speed exceeds its normal travel time. The per-event overload sums this over the
 * route elements the event affects.
 */
using Drive.FrameworkExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Drive.Entities;
using Drive.Services.Interfaces;
using Nokia.NMAA;
using System.Device.Location;


namespace Drive.Utils
{
    public static class TrafficHelper
    {
        /// <summary>
        /// Sums the distances between consecutive geometry points; with fewer than two points
        /// segmentCount is zero or less and the result is 0.
        /// </summary>
        public static double CalculateLength(this IRoadElement roadElement)
        {
            var points = roadElement.Geometry;
            var count = points.Count();
            var segmentCount = count - 1;

            double result = 0;

            for (int i = 0; i < segmentCount; i++)
            {
                result += points[i].DistanceTo(points[i + 1]);
            }

            return result;
        }

        public static double CalculateSpeedLimit(this ITrafficService trafficService, IRoute route, IRoadElement roadElement)
        {
            // Only events in the driving direction that also lie on the given route are taken into
            // account.
            var events = trafficService.RelevantTrafficEvents(roadElement, DrivingDirection.Along)
                                        .Where(x => x.IsOnRoute(route));

            return CalculateSpeedLimit(events);
        }

        public static double CalculateSpeedLimit(IEnumerable<ITrafficEvent> events)
        {
            // SpeedLimit should always be returned in KM/H
            var result = 0.0;
            foreach (var trafficEvent in events)
            {
                var speedLimit = trafficEvent.SpeedLimit;
                // A zero SpeedLimit means no stated limit, so the estimated one is used instead.
                if (speedLimit == 0.0)
                {
                    speedLimit = trafficEvent.EstimatedSpeedLimit;
                }
                // Zero is treated as no value, so the result is the minimum of the nonzero limits.
                // For example, 50, 0 and 30 give 30, and all zeros give 0.
                if (speedLimit != 0.0 && result != 0.0)
                {
                    result = Math.Min(speedLimit, result);
                }
                else if (speedLimit != 0.0)
                {
                    result = speedLimit;
                }
            }
            return result;
        }

        public static double CalculateDelay(this ITrafficService trafficService, IRoute route, IRoadElement roadElement)
        {
            var speedLimit = CalculateSpeedLimit(trafficService, route, roadElement);

            return CalculateDelay(trafficService, roadElement, speedLimit);
        }

        public static double CalculateDelay(this ITrafficService trafficService, IRoadElement roadElement, double speedLimit)
        {
            // A zero limit means no known limit; returning early also avoids a division by zero.
            if (speedLimit == 0.0)
            {
                return 0;
            }

            // Converts km/h to m/s. For example, 36 km/h becomes 10 m/s, so a 500 m element takes
            // 50; with a TravelTime of 40 the delay is 10. Faster-than-normal travel is clamped to
            // 0.
            speedLimit = speedLimit / 3.6;
            var length = CalculateLength(roadElement);
            var delay = Math.Max((length / speedLimit) - roadElement.TravelTime, 0.0);

            return delay;
        }

        public static IList<IVicinity> RouteToVicinity(IRoute route, GeoCoordinate positionOnRoute, uint radius, uint distance)
        {
            var positionOnNMAARoute = GeoHelper.ToNMAACoordinates(positionOnRoute);
            var accumulatedDistance = 0.0;
            var geometry = route.Geometry;
            var vicinities = new List<IVicinity>();
            int startIndex = 0;

            // only if we can be certain that we are on the route we skip points
            if (positionOnRoute != null)
            {
                // Moves startIndex to the first geometry point within 1000 of the position. If
                // there is none, startIndex reaches the end and the result is empty.
                for (;
                    startIndex < geometry.Count() && geometry[startIndex].DistanceTo(positionOnNMAARoute) > 1000;
                    startIndex += 1)
                {
                }
            }

            // Sampling stops once accumulatedDistance reaches the requested distance or the
            // geometry ends.
            for (int i = startIndex; i < geometry.Count() && distance > accumulatedDistance; i++)
            {
                // Skip points whose next point is still close to the last vicinity
                if (i > startIndex && i < geometry.Count() - 1)
                {
                    // Last() always has an element here, because the first iteration at startIndex
                    // always adds a vicinity.
                    var lastVicinity = vicinities.Last();
                    var nextPosition = geometry[i + 1];
                    var distanceToNextPosition = lastVicinity.GeoCoordinates.DistanceTo(nextPosition);
                    // A point is skipped while the next point is still within 1.154 × radius of
                    // the last vicinity. Only points that are kept add to accumulatedDistance, and
                    // the final geometry point is never skipped.
                    if (distanceToNextPosition < 1.154D * radius)
                    {
                        continue;
                    }

                    accumulatedDistance += distanceToNextPosition;
                }

                var vicinity = new Vicinity(geometry[i], radius / 1000);
                vicinities.Add(vicinity);
            }

            return vicinities;
        }

        /// <summary>
        /// speedLimit starts at double.MaxValue and stays there, with a delay of 0, when no
        /// affected element has a nonzero limit.
        /// </summary>
        public static double CalculateDelay(this ITrafficService trafficService, ITrafficEvent trafficEvent, IRoute route, out double speedLimit)
        {
            var roadElements = trafficService.GetAffectedRoadElements(trafficEvent, route);

            var delay = 0.0;
            speedLimit = double.MaxValue;

            foreach (var routeElement in roadElements)
            {
                var newSpeedLimit = trafficService.CalculateSpeedLimit(route, routeElement.RoadElement);

                if (newSpeedLimit != 0.0)
                {
                    speedLimit = Math.Min(newSpeedLimit, speedLimit);
                    delay += CalculateDelay(trafficService, routeElement.RoadElement, newSpeedLimit);
                }
            }

            return delay;
        }

        private static IRouteElement[] GetAffectedRoadElements(this ITrafficService trafficService, ITrafficEvent trafficEvent, IRoute route)
        {
            // Keeps the route's elements, in route order, whose road element Id matches one of the
            // event's affected road elements.
            var result = route.RouteElements.Join(trafficEvent.AffectedRoadElements,
                                   r => r.RoadElement.Id,
                                   tr => tr.Id,
                                   (r, tr) => r).ToArray();

            return result;
        }
    }
}
