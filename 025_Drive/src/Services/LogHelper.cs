using System.Collections.Generic;
using System.Globalization;
using Nokia.NMAA;

namespace Drive.Services
{
    /// <summary>
    /// Collects routing data for the debug log, when the debug menu has switched it on.
    /// </summary>
    public class LogHelper
    {
        private static readonly LogHelper instance = new LogHelper();
        private readonly List<IList<KeyValuePair<string, string>>> routingData = new List<IList<KeyValuePair<string, string>>>();

        public static LogHelper Instance { get { return instance; } }

        /// <summary>Whether data is collected now.</summary>
        public static bool Enabled { get; set; }

        public static bool TestAvailability()
        {
            return Enabled;
        }

        public IList<IList<KeyValuePair<string, string>>> RoutingData { get { return routingData; } }

        public void CollectRoutingData(IList<KeyValuePair<string, string>> data)
        {
            routingData.Add(data);
        }
    }

    public static class RoutingProgressArgsExtensions
    {
        /// <summary>A route calculation's result as names and values for the log.</summary>
        public static IList<KeyValuePair<string, string>> ToKeyValueList(this IRoutingProgressArgs args)
        {
            var list = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("Error", args.Error.ToString()) };
            if (args.Route != null)
            {
                list.Add(new KeyValuePair<string, string>("Length", args.Route.Length.ToString(CultureInfo.InvariantCulture)));
                list.Add(new KeyValuePair<string, string>("Duration", args.Route.Duration.ToString(CultureInfo.InvariantCulture)));
            }
            return list;
        }
    }
}
