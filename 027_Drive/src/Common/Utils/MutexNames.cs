/*
 * Names for system-wide named mutexes that guard shared resources such as settings, logs, traffic
 * state, histories and tile images; any code that opens a Mutex with the same name contends for
 * the same lock.
 */
namespace Drive.Common.Utils
{
    public class MutexNames
    {
        public const string ISOSTORAGE_SETTINGS = "SettingsMutex";
        public const string COMMUTE_FAVORITE_MAPPING = "CommuteFavoriteMutex";
        public const string BG_AGENT_LOG = "BGAgentLogMutex";
        public const string TRAFFIC_STATE = "TrafficStateMutex";
        public const string SEARCH_HISTORY = "SearchHistoryMutex";
        public const string RECENTS = "RecentsMutex";
        public const string MAP_MATCHER_GPS_LOGGING = "GPS log mutex";
        public const string LICENSED_COUNTRIES = "LicensedCountriesMutex";
        public const string LIVE_TILE_IMAGES = "TileImagesMutex";
    }
}
