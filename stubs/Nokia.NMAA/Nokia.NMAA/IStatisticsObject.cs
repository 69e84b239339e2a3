// Stands in for the native engine Nokia.NMAA's usage statistics: named counters the app reports to analytics.
using System.Collections.Generic;

namespace Nokia.NMAA
{
    public interface IStatisticsObject
    {
        string Name { get; }
        IDictionary<string, string> Parameters { get; }
    }

    public class StatisticsRepository
    {
        private static readonly StatisticsRepository instance = new StatisticsRepository();

        public static StatisticsRepository Instance()
        {
            return instance;
        }

        public string NMAA_STATS_NAME { get { return "NMAA"; } }

        /// <summary>What the engine counted since the last Clear; the stand-in's engine counts nothing.</summary>
        public IList<IStatisticsObject> Statistics { get; } = new List<IStatisticsObject>();

        public void Clear()
        {
            Statistics.Clear();
        }
    }
}
