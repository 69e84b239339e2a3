/*
 * Stores which destination was chosen, and the whole list, in ApplicationModel before navigating
 * to the route planner page, optionally asking it to force a route calculation.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;

#endregion

namespace Drive.Presenters.CommonActions
{
    public class OpenDestinationAction
    {
        public static void OpenDestination(Destination destination, bool forceRouteCalculation, IEnumerable<Destination> destinations)
        {
            var index = 0;
            foreach (var item in destinations)
            {
                // Matching is by reference, not Equals; with list A, B, C and destination B the
                // index is 1.
                if (ReferenceEquals(item, destination))
                {
                    break;
                }

                index++;
            }

            // A destination not in the list leaves the index equal to the count, for example 3,
            // which is stored as -1.
            ApplicationModel.Instance.SelectedDestinationIndex = index < destinations.Count() ? index : -1;
            // The sequence is enumerated again here and above, so it should give the same items
            // each time.
            ApplicationModel.Instance.CurrentDestinations = destinations.ToArray();

            var parameters = new Dictionary<string, string>();
            if (forceRouteCalculation)
            {
                // The flag is added only when true and is left out entirely otherwise.
                parameters["forceRouteCalculation"] = "true";
            }

            NavigationHelper.Navigate("/Pages/RoutePlannerPage.xaml", parameters);
        }
    }
}
