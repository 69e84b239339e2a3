using System;
using System.Collections.Generic;
using Nokia.Maps.Services;

namespace Nokia.Maps.Navigation.Mapper.Protocol
{
    /// <summary>Turns a protocol URI of one protocol version into a route of the app.</summary>
    public abstract class ProtocolProcessorBase
    {
        public abstract string Version { get; }

        public abstract Uri Handle(Uri uri);
    }

    /// <summary>Handles one action on one noun of a protocol scheme (scheme://version/action/noun/?query).</summary>
    public interface IActionNounUriHandler
    {
        string Scheme { get; }
        string Action { get; }
        string Noun { get; }

        Uri Handle(Dictionary<string, string> queryParams);
    }

    /// <summary>A protocol action that opens a route of the app with the protocol's query.</summary>
    public class RouteProtocolHandler : IActionNounUriHandler
    {
        private readonly string route;

        public RouteProtocolHandler(string scheme, string action, string noun, string route)
        {
            Scheme = scheme;
            Action = action;
            Noun = noun;
            this.route = route;
        }

        public string Scheme { get; private set; }
        public string Action { get; private set; }
        public string Noun { get; private set; }

        public virtual Uri Handle(Dictionary<string, string> queryParams)
        {
            return (new Uri(route, UriKind.Relative)).FormatQueryString(queryParams);
        }
    }

    /// <summary>A pin on the map: the map at the place, its pin shown.</summary>
    public class V20ShowPinProtocolHandler : RouteProtocolHandler
    {
        public V20ShowPinProtocolHandler() : base("explore-maps", "show", "pin", "/Map") { }

        public override Uri Handle(Dictionary<string, string> queryParams)
        {
            queryParams.AddOrUpdate("showPin", true.ToString());
            return base.Handle(queryParams);
        }
    }

    public class V20ExplorePlacesProtocolHandler : RouteProtocolHandler
    {
        public V20ExplorePlacesProtocolHandler() : base("explore-places", "show", "places", "/Nearby") { }
    }

    public class V20SearchPlacesProtocolHandler : RouteProtocolHandler
    {
        public V20SearchPlacesProtocolHandler() : base("places", "search", "places", "/Search") { }
    }

    public class V20DirectionsProtocolHandler : RouteProtocolHandler
    {
        public V20DirectionsProtocolHandler() : base("directions", "show", "route", "/Directions") { }
    }

    public class V20WalkGuidanceProtocolHandler : RouteProtocolHandler
    {
        public V20WalkGuidanceProtocolHandler() : base("guidance-walk", "show", "position", "/WalkGuidance") { }
    }

    public class V20PlacesDetailsProtocolHandler : RouteProtocolHandler
    {
        public V20PlacesDetailsProtocolHandler() : base("places", "show", "details", "/PlaceDetails") { }
    }

    public class V22ExplorePlacesProtocolHandler : RouteProtocolHandler
    {
        public V22ExplorePlacesProtocolHandler() : base("explore-places", "show", "places", "/Nearby") { }
    }

    /// <summary>The phone's own map schemes (ms-drive-to, ms-walk-to): directions to the destination they give.</summary>
    public class MsProtocolProcessor : ProtocolProcessorBase
    {
        public override string Version
        {
            get { return string.Empty; }
        }

        public override Uri Handle(Uri uri)
        {
            string route = uri.Scheme.Equals("ms-walk-to", StringComparison.OrdinalIgnoreCase) ? "/WalkGuidance" : "/Directions";
            return (new Uri(route, UriKind.Relative)).FormatQueryString(uri.ParseQueryString());
        }
    }
}
