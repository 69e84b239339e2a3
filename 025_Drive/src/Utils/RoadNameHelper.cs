namespace Drive.Utils
{
    /// <summary>
    /// The road name the location bar shows: the route number and the street name together.
    /// </summary>
    public static class RoadNameHelper
    {
        /// <summary>"E18 / Turuntie" from the route "E18" and the road "Turuntie"; either alone when the other is empty.</summary>
        public static string GetCombinedRouteAndRoadName(string routeName, string roadName)
        {
            if (string.IsNullOrWhiteSpace(routeName)) return roadName ?? "";
            if (string.IsNullOrWhiteSpace(roadName)) return routeName;
            return routeName + " / " + roadName;
        }

        /// <summary>The name as it is shown: trimmed, with runs of spaces made one.</summary>
        public static string ConvertRoadName(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return "";
            return System.Text.RegularExpressions.Regex.Replace(name.Trim(), @"\s+", " ");
        }
    }
}
