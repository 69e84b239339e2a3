using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.Linq;
using System.Windows.Navigation;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Shell;
using Nokia.Maps.Navigation.Mapper.Protocol;
using Nokia.Maps.Services;
using Nokia.Maps.UIProcess;

namespace Nokia.Maps.Navigation.Mapper
{
    /// <summary>How the app was started: from its tile or list entry, or by another app's protocol URI.</summary>
    public enum AppEntrypoint
    {
        Main,
        Protocol
    }

    /// <summary>
    /// The root frame's URI mapper. A protocol launch (/Protocol?encodedLaunchUri=...) is resolved to one of the
    /// app's routes; the route /Map opens the main map with the view its query gives (latlon, zoom, boundingbox
    /// "north,west,south,east", showPin, title). Until the first-time usage terms are accepted, every page but
    /// that screen opens the terms first, which go on to the page once accepted.
    /// </summary>
    public class NokiaUriMapper : UriMapperBase
    {
        private const string EntryPointStateKey = "NokiaUriMapper.EntryPoint";
        private readonly ProtocolResolver protocolResolver = new ProtocolResolver();

        public static AppEntrypoint EntryPoint { get; private set; }

        /// <summary>A protocol launch asked for a newer protocol version than this app has.</summary>
        public static bool UnsupportedProtocolVersion { get; private set; }

        public static bool UnsupportedProtocolVersionHandled { get; set; }

        public override Uri MapUri(Uri uri)
        {
            if (uri == null)
            {
                return null;
            }
            if (uri.OriginalString.StartsWith("/Protocol", StringComparison.OrdinalIgnoreCase))
            {
                EntryPoint = AppEntrypoint.Protocol;
                uri = protocolResolver.ProcessUri(uri);
            }

            Uri pageUri = MapRouteUri(uri);
            if (FirstTimeUsagePage.ShowFTU && !pageUri.OriginalString.StartsWith(FirstTimeUsagePage.PageUrl, StringComparison.OrdinalIgnoreCase))
            {
                NavigationMessage.Current = new FTUNavigationMessage(pageUri);
                return new Uri(FirstTimeUsagePage.PageUrl, UriKind.Relative);
            }
            return pageUri;
        }

        /// <summary>The page of a route; a page's own URI, or one that is no route, stays as it is.</summary>
        public Uri MapRouteUri(Uri uri)
        {
            string path = uri.OriginalString.Split('?')[0];
            if (!string.Equals(path, "/Map", StringComparison.OrdinalIgnoreCase))
            {
                return uri;
            }

            Dictionary<string, string> query = uri.ParseQueryString();
            if (query.ContainsKey("unsupported"))
            {
                UnsupportedProtocolVersion = true;
            }
            var message = new MapNavigationMessage(NavigationMessageType.ViewMap);
            string value;
            if (query.TryGetValue("latlon", out value))
            {
                message.Center = new GeoCoordinate().ParseFrom(value);
            }
            double zoom;
            if (query.TryGetValue("zoom", out value) && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out zoom))
            {
                message.ZoomLevel = zoom;
            }
            if (query.TryGetValue("boundingbox", out value))
            {
                double[] edges = value.Split(',').Select(e => double.Parse(e, CultureInfo.InvariantCulture)).ToArray();
                message.BoundingBox = new LocationRectangle(edges[0], edges[1], edges[2], edges[3]);
            }
            bool showPin;
            if (query.TryGetValue("showPin", out value) && bool.TryParse(value, out showPin))
            {
                message.ShowPin = showPin;
            }
            if (query.TryGetValue("title", out value))
            {
                message.PlaceTitle = value;
            }
            if (message.Center != null || message.BoundingBox != null)
            {
                NavigationMessage.Current = message;
            }
            return new Uri(Main.PageUrl, UriKind.Relative);
        }

        public void SaveTombstone()
        {
            PhoneApplicationService.Current.State[EntryPointStateKey] = EntryPoint;
        }

        public void RestoreTombstone()
        {
            object value;
            if (PhoneApplicationService.Current.State.TryGetValue(EntryPointStateKey, out value))
            {
                EntryPoint = (AppEntrypoint)value;
            }
        }
    }
}
