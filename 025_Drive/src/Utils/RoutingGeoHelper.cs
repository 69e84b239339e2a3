using Drive.Entities;
using Drive.FrameworkExtensions;
using Nokia.NMAA;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Drive.Utils
{
    /// <summary>
    /// Utility-class for Routing and Geo-Coordinates manipulation/calculation.
    /// NOTE: This is Routing&amp;Navigation–Heavy, lots of SLOW collection iterations.
    /// </summary>
    public static class RoutingGeoHelper
    {
        /// <summary>
        /// Minimum element length in meters for an element to count as decent.
        /// </summary>
        const double DECENCY_THRESHOLD = 200;

        /// <summary>
        /// Convert list of route elements to array of Ids sequentially.
        /// </summary>
        /// <param name="routeElements">List of RouteElements of Route</param>
        /// <returns>Array of Ids as string</returns>
        public static string[] ExtractElementIds(IList<IRouteElement> routeElements)
        {
            // Without the Apollo build the native route data is not read and an empty array is
            // returned.
            if (!Device.HasApolloBuild)
            {
                return new string[0];
            }

            try
            {
                var ids = new string[routeElements.Count];
                for (int i = 0; i < routeElements.Count; ++i)
                {
                    ids[i] = routeElements[i].Id;
                }

                return ids;
            }
            catch (COMException)
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Extract and serialize maneuver info from route.
        /// </summary>
        /// <param name="route">Route to extract Maneuver info from.</param>
        /// <returns>list of mostimportant </returns>
        public static SimpleManeuverInfo[] ExtractManeuverInfo(IRoute route)
        {
            if (!Device.HasApolloBuild)
            {
                return new SimpleManeuverInfo[0];
            }

            try
            {
                var maneuvers = route.Maneuvers;

                var names = new SimpleManeuverInfo[maneuvers.Count];
                for (int i = 0; i < maneuvers.Count; ++i)
                {
                    names[i] = new SimpleManeuverInfo(route, maneuvers[i]);
                }

                return names;
            }
            catch (COMException)
            {
                return new SimpleManeuverInfo[0];
            }
        }

        /// <summary>
        /// Find the first element(s) in both lists that are not equal(id).
        /// </summary>
        /// <returns>Route element where paths diverge.</returns>
        public static IRouteElement FindFirstCommonRouteElement(
            string[] elementsRouteA, IList<IRouteElement> elementsRouteB,
            out int routeAidx, out int routeBidx)
        {
            // Walks both lists backwards from their ends while the ids match, then steps forward
            // one to the last matching element before the mismatch.
            IRouteElement firstCommonElement;
            bool divergenceFound = false;

            //Default start to "last" idx.
            routeAidx = elementsRouteA.Length - 1;
            routeBidx = elementsRouteB.Count - 1;

            /* while we are not at the beginning of either collection, start going backwards and 
             * compare element IDs. */
            while (routeAidx >= 0 && routeBidx >= 0)
            {
                // Get current element on route B for comparison (route A is an array of strings).
                firstCommonElement = elementsRouteB[routeBidx];

                // compare current element ID's to see if we have diverged.
                if (elementsRouteA[routeAidx] != firstCommonElement.Id)
                {
                    // If there is room to increment indexes on BOTH arrays; add 1 to each and return element.
                    if ((routeAidx + 1 < elementsRouteA.Length) && (routeBidx + 1 < elementsRouteB.Count))
                    {
                        ++routeAidx;
                        ++routeBidx;
                        return elementsRouteB[routeBidx];
                    }

                    divergenceFound = true;
                    routeAidx = -1;
                    routeBidx = -1;

                    break; // break out of while loop.
                }

                --routeAidx;
                --routeBidx;
            }

            // No mismatch means one list is a suffix of the other; the loop left one index at -1,
            // so the increments point both at the first element of the shared tail. E.g. A has 3
            // ids, B has 5 and all 3 match: A ends at -1 and B at 1 after the loop, so A's index 0
            // and B's element 2 are returned. An empty A gives null; an empty B throws here.
            if (!divergenceFound && elementsRouteA.Length > 0)
            {
                ++routeAidx;
                ++routeBidx;
                return elementsRouteB[routeBidx];
            }

            return null;
        }

        /// <summary>
        /// Find the first "decent" {Id, Index} element; "decent" by DECENCY_THRESHOLD detemines to how far this is counted. 
        /// </summary>
        /// <param name="routeElements">the route.</param>
        /// <param name="routeElementStartIndex">Index to start from.</param>
        /// <param name="decentElementIndex">Index of the output element in route elements.</param>
        /// <returns>First decent element or null.</returns>
        public static IRouteElement FindFirstDecentRouteElementAfter(
            IList<IRouteElement> routeElements, int routeElementStartIndex, out int decentElementIndex)
        {
            IRouteElement currentElement;
            double currentElementLength = 0;
            // Scans forward from the start index; on success the out index is the element's
            // position, otherwise -1 with a null result.
            decentElementIndex = routeElementStartIndex;

            while (decentElementIndex < routeElements.Count)
            {
                currentElement = routeElements[decentElementIndex];
                currentElementLength = RoutingGeoHelper.CalculateLength(currentElement.Geometry);
                if (currentElementLength >= DECENCY_THRESHOLD)
                {
                    return currentElement;
                }
                ++decentElementIndex;
            }

            decentElementIndex = -1;
            return null;
        }

        /// <summary>
        /// Returns duration of route starting from beginning.
        /// </summary>
        /// <param name="routeElements">Route elements of route.</param>
        /// <returns>Duration in seconds</returns>
        public static double CalculateDuration(IList<IRouteElement> routeElements)
        {
            return CalculateDurationAfter(routeElements, 0);
        }

        public static double CalculateDurationAfter(IList<IRouteElement> routeElements, int routeElementStartIndex)
        {
            IRouteElement currentRouteElement;

            double currentElementDuration;
            double duration = 0;

            // A start index at or past the end gives 0.
            for (int i = routeElementStartIndex; i < routeElements.Count; ++i)
            {
                currentRouteElement = routeElements[i];
                currentElementDuration = RoutingGeoHelper.CalculateDuration(currentRouteElement);

                duration += currentElementDuration;
            }

            return duration;
        }

        public static double CalculateDistanceToManeuver(
            IList<IRouteElement> routeElements, int routeElementStartIndex, SimpleManeuverInfo maneuver)
        {
            IRouteElement currentRouteElement;
            double currentElementLength;
            double distance = 0;

            int currentIndex = routeElementStartIndex;
            // Sums element lengths up to and including the element whose last point equals the
            // manoeuvre location; with no match it sums to the route's end.
            for (int i = currentIndex; i < routeElements.Count; ++i)
            {
                currentRouteElement = routeElements[i];
                currentElementLength = RoutingGeoHelper.CalculateLength(currentRouteElement);
                distance += currentElementLength;
                var geometry = currentRouteElement.Geometry;
                if (GeoHelper.SimpleGeoCoordinatesEqual(
                    geometry[geometry.Count - 1], maneuver.Location))
                {
                    break;
                }
            }

            return distance;
        }

        public static SimpleManeuverInfo FindFirstManeuverAfter(
            SimpleManeuverInfo[] maneuverInfoList, string[] routeElements, string startElementId)
        {
            // An unknown start id gives -1, so the scan starts from the first element.
            int startIndex = System.Array.IndexOf<string>(routeElements, startElementId);

            for (int i = startIndex + 1; i < routeElements.Length; i++)
            {
                string elementId = routeElements[i];
                foreach (var maneuver in maneuverInfoList)
                {
                    if (maneuver.RouteElementIds.Contains(elementId))
                    {
                        return maneuver;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Find the middle point between a route element's geometry.
        /// NOTE: No positional changes are done, returns mutable IGeoCoordinate
        /// </summary>
        /// <param name="routeElement">Target for roadelement Geometry splice.</param>
        /// <returns>middle point of geometry.</returns>
        public static IGeoCoordinates FindMiddlePoint(IRouteElement routeElement)
        {
            var points = routeElement.Geometry;

            var fullLength = RoutingGeoHelper.CalculateLength(points);
            double accDistance = 0;
            double distance;

            // Walks segments until the cumulative length reaches half the total, then moves along
            // that segment by the remainder. E.g. segments 30 m and 70 m: half is 50, so 20 m into
            // the second. Null is returned for fewer than two points or zero length.
            IGeoCoordinates p1, p2 = null;

            p1 = points[0];
            for (int i = 1; i < points.Count; i++)
            {
                p2 = points[i];

                distance = GeoHelper.GetPreciseDistanceBetween(p1, p2);
                if ((distance + accDistance) >= fullLength / 2)
                {
                    // found the point.
                    var angle = GeoHelper.GetAngleBetween(p1, p2);
                    var remainingDistance = (fullLength / 2) - accDistance;
                    return GeoHelper.GetCoordinatesByDistance(p1, angle, remainingDistance);
                }

                accDistance += distance;
                p1 = p2;
            }

            return null;
        }

        /// <summary>
        /// Returns duration of travel for elementry route element.
        /// </summary>
        /// <param name="element">The roadElement/name to be calculated.</param>
        /// <returns>Duration of road element travel</returns>
        public static double CalculateDuration(IRouteElement element)
        {
            var length = RoutingGeoHelper.CalculateLength(element.Geometry);
            // Length in meters over average speed gives seconds only if speed is in m/s; zero
            // speed yields infinity.
            return length / element.RoadElement.AverageSpeed;
        }

        /// <summary>
        /// Calculates roadElement length in meters.
        /// Wrapper for CalculateLength of the element's geometry.
        /// </summary>
        /// <returns>Length in meters</returns>
        public static double CalculateLength(IRouteElement element)
        {
            return RoutingGeoHelper.CalculateLength(element.Geometry);
        }

        /// <summary>
        /// Custom implementation that takes in GeoCoordinates, because native CalculateLength will throw COMExceptions
        /// when it encounters null or singularly sized parameter. 
        /// </summary>
        /// <param name="geoCoordinates">Geocoordinates to calculate with</param>
        /// <returns>Length in meters</returns>
        public static double CalculateLength(IList<IGeoCoordinates> geoCoordinates)
        {
            double length = 0;

            // Null or single-point geometries have no length and return 0 instead of throwing.
            if ((geoCoordinates == null) || (geoCoordinates.Count < 2))
            {
                return 0;
            }
            

            IGeoCoordinates currentPoint, lastPoint;

            lastPoint = geoCoordinates[0];
            for (int i = 1; i < geoCoordinates.Count; ++i)
            {
                currentPoint = geoCoordinates[i];
                length += GeoHelper.GetMostPreciseDistanceBetween(lastPoint, currentPoint);
                lastPoint = currentPoint;
            }

            return length;
        }

        /// <summary>
        /// Calculate distance on route between two maneuvers.
        /// </summary>
        /// <param name="maneuver1">1st maneuver</param>
        /// <param name="maneuver2">2st maneuver</param>
        /// <param name="maneuvers">List of maneuvers from route.</param>
        /// <returns>0 on failure, else distance between</returns>
        public static int CalculateLengthBetween(SimpleManeuverInfo maneuver1, SimpleManeuverInfo maneuver2,
            SimpleManeuverInfo[] maneuvers)
        {
            // If maneuver1 is not found the start stays 0, so summing begins after the first
            // manoeuvre.
            var startIndex = 0;
            var duration = 0;

            for (var i = 0; i < maneuvers.Length; i++)
            {
                if (GeoHelper.SimpleGeoCoordinatesEqual(maneuvers[i].Location, maneuver1.Location))
                {
                    startIndex = i;
                    break;
                }
            }

            // Sums DistanceFromPrevious of each manoeuvre after the start up to and including
            // maneuver2; a missing maneuver2 sums to the end.
            for (var i = startIndex + 1; i < maneuvers.Length; i++)
            {
                duration += maneuvers[i].DistanceFromPrevious;
                if (GeoHelper.SimpleGeoCoordinatesEqual(maneuvers[i].Location, maneuver2.Location))
                {
                    break;
                }
            }

            return duration;
        }

        /// <summary>
        /// Gets the ManeuverInfo object pointing to next maneuver relative to given route and maneuver.
        /// </summary>
        /// <param name="route">DriveApplicationContext.CurrentSession.Route</param>
        /// <param name="maneuver">The maneuver currently in navigation</param>
        public static IManeuver GetNextManeuver(IRoute route, IManeuver maneuver)
        {
            IManeuver nextManeuver = null;
            var maneuvers = route.Maneuvers;
            for (var i = 0; i < maneuvers.Count; i++)
            {
                if (GeoHelper.SimpleGeoCoordinatesEqual(maneuvers[i].GeoCoordinates, maneuver.GeoCoordinates))
                {
                    // The last manoeuvre has no successor, so null is returned.
                    if (i > maneuvers.Count - 2)
                    {
                        break;
                    }
                    nextManeuver = maneuvers[i + 1];
                    break;
                }
            }

            return nextManeuver;
        }        
    }
}
