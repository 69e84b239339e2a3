/*
 * Turns a route into one flat sequence for display. Each maneuver comes first, followed by the
 * traffic events that the traffic service reports for that maneuver's route elements, and then the
 * next maneuver. RouteEnumerator keeps three nested cursors for maneuver, route element and
 * traffic event, and MoveNext advances the innermost one that still has items. Current returns the
 * traffic event while one is active and otherwise the maneuver. RouteModel wraps one such
 * enumerator and returns that same instance from every GetEnumerator call.
 */
using System.Collections;
using System.Linq;
using Nokia.NMAA;

namespace Drive.Model
{
    public class RouteEnumerator : IEnumerator
    {
        readonly IRoute route;
        readonly Services.Interfaces.ITrafficService trafficService;
        System.Collections.Generic.IEnumerator<IManeuver> currentManeuer;
        System.Collections.Generic.IEnumerator<IRouteElement> currentRouteElement;
        System.Collections.Generic.IEnumerator<ITrafficEvent> currentTrafficEvent;
        
        public RouteEnumerator(IRoute route, Services.Interfaces.ITrafficService trafficService)
        {
            this.route = route;
            this.trafficService = trafficService;
        }

        public object Current
        {
            // Before the first MoveNext the maneuver cursor is null, so Current may only be read
            // after MoveNext has returned true.
            get { return currentTrafficEvent == null ? (object)currentManeuer.Current : currentTrafficEvent.Current; }
        }

        public bool MoveNext()
        {
            // On the first call only, this positions on the first maneuver so it is yielded before
            // any of its traffic events; an empty route returns false here.
            if (currentManeuer == null)
            {
                currentManeuer = route.Maneuvers.GetEnumerator();
                return currentManeuer.MoveNext();
            }

            if (currentRouteElement == null)
            {
                currentRouteElement = currentManeuer.Current.RouteElements.GetEnumerator();
            }

            if (currentTrafficEvent != null && currentTrafficEvent.MoveNext())
            {
                return true;
            }

            // Example: element A has events e1 and e2, and element B has none. Successive calls
            // yield e1, then e2, then the loop skips B, runs out of elements and moves on to the
            // next maneuver.
            currentTrafficEvent = null;
            while (currentRouteElement.MoveNext())
            {
                var routeElement = currentRouteElement.Current;
                var relevantEvents = trafficService.RelevantTrafficEvents(routeElement.RoadElement, routeElement.DrivingDirection);
                if (relevantEvents.Any())
                {
                    currentTrafficEvent = relevantEvents.GetEnumerator();
                    if (currentTrafficEvent.MoveNext())
                    {
                        return true;
                    }
                }
            }

            // Cleared so the next call reads the route elements of the newly current maneuver;
            // because currentTrafficEvent stays null, Current returns that maneuver.
            currentRouteElement = null;
            return currentManeuer.MoveNext();
        }

        public void Reset()
        {
            currentManeuer = null;
            currentRouteElement = null;
            currentTrafficEvent = null;
        }
    }

    public class RouteModel : IEnumerable
    {
        private readonly IEnumerator enumerator;

        public RouteModel(Nokia.NMAA.IRoute route, Services.Interfaces.ITrafficService trafficService)
        {
            enumerator = new RouteEnumerator(route, trafficService);
        }

        public IEnumerator GetEnumerator()
        {
            return enumerator;
        }
    }
}
