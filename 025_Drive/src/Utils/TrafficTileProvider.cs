/*
 * Builds raster traffic-flow tile URLs. It picks one of two hosts at construction and reads the
 * app id and token from app resources once. While the app setting says offline, each request
 * returns an empty string, so no tile URL is produced.
 */
using Drive.FrameworkExtensions;
using Nokia.NMAA;
using System;
using System.Globalization;

namespace Drive.Utils
{
    public class TrafficTileProvider : IRasterTileUrlProvider
    {
        private const string TILE_HOST_INTL = "http://maps.nlp.nokia.com/maptile/2.1/flowtile";
        private const string TILE_HOST_CHINA = "http://maps.nlp.nokia.com.cn/maptile/2.1/flowtile";
        private const string TILE_HOST_STAGING_CHINA = "http://maps.staging.example/maptile/2.1/flowtile";

        private readonly string appId;
        private readonly string appToken;

        private readonly string tileHost;

        public TrafficTileProvider(bool useChinaServer)
        {
            this.appId = AppResources.Get<string>("MapsSettings.ApplicationId");
            this.appToken = AppResources.Get<string>("MapsSettings.AuthToken");
            this.tileHost = useChinaServer ? TILE_HOST_CHINA : TILE_HOST_INTL;

        }

        public string ProvideTileUrl(uint x, uint y, uint zoomLevel)
        {
            // Return no URL if offline
            if (!Drive.ApplicationContext.Services.AppSettings.Online)
            {
                return string.Empty;
            }

            // Fills in zoom, x and y with a fixed tile size of 256 and a fixed map profile.
            // InvariantCulture keeps the numbers free of locale formatting.
            var url = string.Format(CultureInfo.InvariantCulture, tileHost + "/newest/normal.day/{0}/{1}/{2}/{3}/png?token={4}&app_id={5}&tprof={6}",
                zoomLevel,  // Zoom. the lower number the bigger the scale
                x,          // X position
                y,          // Y position
                "256",          // Tile size in pixels
                appToken,   // AppToken
                appId,      // AppId
                "MdNokWP"); // Map profile

            return url;
        }
    }
}
