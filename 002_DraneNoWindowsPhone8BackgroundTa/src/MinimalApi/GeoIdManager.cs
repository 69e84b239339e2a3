using System.Globalization;

namespace DraneNo.WindowsPhone8.BackgroundTask.MinimalApi
{
    /// <summary>
    /// The phone's country, which requests carry as their country code.
    /// </summary>
    public class GeoIdManager
    {
        public static readonly GeoIdManager Current = new GeoIdManager();

        /// <summary>
        /// The two-letter code of the phone's region. The region is read from the phone each time,
        /// so nothing is cached that could expire.
        /// </summary>
        public string GetRegion(bool updateIfExpired)
        {
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }
    }
}
