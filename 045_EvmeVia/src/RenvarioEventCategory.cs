/*
 * Defines category names as string constants, one per app area. Every value equals its constant
 * name except RateMeFeedback, whose value is Feedback.
 */
namespace EvmeVia
{
    /// <summary>
    /// Only const fields, which calling code copies at compile time, so a changed value reaches
    /// another assembly only when that assembly is rebuilt.
    /// </summary>
    public class RenvarioEventCategory
    {
        public const string Global = "Global";
        public const string Connect = "Connect";
        public const string FTUE = "FTUE";
        public const string Dashboard = "Dashboard";
        public const string Places = "Places";
        public const string Maps = "Maps";
        public const string Recents = "Recents";
        public const string Favorites = "Favorites";
        public const string SearchResults = "SearchResults";
        public const string SetupHome = "SetupHome";
        public const string SetupWork = "SetupWork";
        public const string POIInfo = "POIInfo";
        public const string POIMap = "POIMap";
        public const string RoutePlan = "RoutePlan";
        public const string Share = "Share";
        public const string Navigation = "Navigation";
        public const string DSR = "DSR";
        public const string Upgrade = "Upgrade";
        public const string ScoutConnect = "ScoutConnect";
        public const string Nearby = "Nearby";
        public const string MyProfile = "MyProfile";
        public const string GlobalLogin = "GlobalLogin";
        public const string HybridMap = "HybridMap";
        public const string MapFavorites = "MapFavorites";
        public const string Avatar = "Avatar";
        public const string LockScreen = "LockScreen";
        public const string MarketplaceBilling = "MarketplaceBilling";
        public const string RatingsPage = "RatingsPage";
        /// <summary>
        /// Code that compares or logs the category text sees Feedback, not RateMeFeedback.
        /// </summary>
        public const string RateMeFeedback = "Feedback";
        public const string ShareETA = "ShareETA";
        public const string Settings = "Settings";
    }
}
