/*
 * Three URI mappers turn short in-app access paths into page URIs while preparing the navigation
 * message the target page reads. Each MapUri checks CanHandle, builds a message from the query
 * string and stores it in NavigationMessage.Current before returning the page URI. The tile
 * explore and venue mappers keep any message already pending and drop the query from the returned
 * URI. The walk guidance mapper always replaces the message and forwards the query to the page.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Nokia.Maps.Services;
using System.Device.Location;
using System.Linq;
using Nokia.Maps.Services.Entities;
using Nokia.Maps.Services.Entities.Place;
using Nokia.Maps.Navigation.Mapper.Protocol;

namespace Nokia.Maps.Navigation.Mapper
{
    public class TileExploreUriMapper : AppUriMapper
    {
        public const string PlacesTileAccessUri = "/TileExplore";

        public const string StoragePrefixKey = "TileExplore.";
        public const string StorageKeyQueryKey = "storagekey";
        private static readonly Uri Uri = new Uri("/Nokia.Maps;component/UIProcess/NearbyPage.xaml", UriKind.RelativeOrAbsolute);

        internal override System.Uri PageUri
        {
            get { return Uri; }
        }

        protected override string AccessUri
        {
            get { return TileExploreUriMapper.PlacesTileAccessUri; }
        }

        /// <summary>
        /// Builds the access URI a tile launches with. Example: context k and isArTile true give
        /// storagekey=k and startAr=True on /TileExplore.
        /// </summary>
        public static Uri CreateUri(string context, bool isArTile = false)
        {
            var queryParams = new Dictionary<string, string> { { StorageKeyQueryKey, context }, { "startAr", isArTile.ToString() } };
            return (new Uri(PlacesTileAccessUri, UriKind.Relative)).FormatQueryString(queryParams);
        }

        public override Uri MapUri(Uri uri)
        {
            if (CanHandle(uri))
            {
                // A message already pending wins; parsing happens only when Current is null.
                NavigationMessage.Current = NavigationMessage.Current ?? HandleQueryString(uri);
                return PageUri;
            }

            return uri;
        }

        /// <summary>
        /// Extracts tile explore parameters from uri needed for necessary message.
        /// </summary>
        /// <param name="uri">the uri what should be in something like 'explore.places?storekey=MyCashedKey'</param>
        /// <returns>a PlacesNavigationMessage containing deserialized parameters contained in uri</returns>
        protected PlacesNavigationMessage HandleQueryString(Uri uri)
        {
            // Returns null for a null URI or an empty query. The message is assigned before the
            // later steps, so if one of them throws, the partly filled message is still returned.
            PlacesNavigationMessage message = null;

            try {
                if (uri != null)
                {
                    var queryParams = uri.ParseQueryString();
                    if (queryParams.Count > 0)
                    {
                        message = new PlacesNavigationMessage();

                        // fill up the MapNavigationMessage first
                        var previousmessage = Storage.GetState() as MapNavigationMessage;
                        // The previous map state is copied first so that the query values below
                        // can overwrite origin and center.
                        if (previousmessage != null)
                            previousmessage.CopyTo(message);

                        if (queryParams.ContainsKey("latlon"))
                        {
                            // latlon sets both the origin place and the map center to the same
                            // coordinate.
                            var coordinates = (new GeoCoordinate()).ParseFrom(queryParams["latlon"]);
                            message.Origin = new Place() { Location = coordinates };
                            message.Center = coordinates;
                        }

                        if (queryParams.ContainsKey(StorageKeyQueryKey))
                        {
                            // Lookup uses the escaped form of the query value. Uri here names the
                            // static page field, whose type is System.Uri, so the call still
                            // resolves to the static method of that type.
                            var key = Uri.EscapeDataString(queryParams[StorageKeyQueryKey]);
                            if (!string.IsNullOrEmpty(key) && Storage.CheckTileData(Storage.TileType.Explore, key))
                            {
                                var serializer = new DataContractSerializer(typeof(ExploreResult));
                                using (Stream stream = Storage.ReadTileData(Storage.TileType.Explore, key))
                                {
                                    if (stream != default(Stream))
                                    {
                                        // The as cast leaves ExploreCategory null when the stored
                                        // object is not an ExploreResult.
                                        message.ExploreCategory = serializer.ReadObject(stream) as ExploreResult;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return message;
        }
    }

    public class VenueUriMapper : GenericUriMapper
    {
        internal const string VenueAccessUri = "/Venue";
        internal static readonly Uri Uri = new Uri("/Nokia.Maps;component/UIProcess/VenuePage.xaml", UriKind.RelativeOrAbsolute);
        internal Uri PageUri { get { return Uri; } }
        internal const string BuildingIdQueryKey = "buildingId";

        protected override string AccessUri
        {
            get { return VenueAccessUri; }
        }

        /// <summary>
        /// Also claims URIs that already contain the venue page path, so navigating straight to
        /// that page goes through this mapper too.
        /// </summary>
        public override bool CanHandle(Uri uri)
        {
            return base.CanHandle(uri) || (uri != default(Uri) && uri.OriginalString.Contains(this.PageUri.OriginalString));
        }

        public override Uri MapUri(Uri uri)
        {
            if (CanHandle(uri))
            {
                // As with tile explore, a message that is already pending is kept.
                NavigationMessage.Current = NavigationMessage.Current ?? HandleQueryString(uri);
                return PageUri;
            }

            return uri;
        }

        protected virtual VenueNavigationMessage HandleQueryString(Uri uri)
        {
            VenueNavigationMessage message = null;

            try
            {
                if (uri != default(Uri))
                {
                    var queryParams = uri.ParseQueryString();
                    // A venue message is built only when buildingId is present. Otherwise null is
                    // returned, which leaves an empty Current empty.
                    if (queryParams.Count > 0 && queryParams.ContainsKey(BuildingIdQueryKey))
                    {
                        message = new VenueNavigationMessage()
                        {
                            BuildingId = queryParams[BuildingIdQueryKey]
                        };
                    }
                }
            }
            catch (Exception)
            {
            }

            return message;
        }
    }

    public class WalkGuidanceUriMapper : GenericUriMapper
    {
        internal const string WalkGuidanceAccessUri = "/WalkGuidance";
        internal const string TitleQueryKey = "destination.title";
        internal static readonly Uri Uri = new Uri("/Nokia.Maps;component/UIProcess/WalkGuidancePage.xaml", UriKind.RelativeOrAbsolute);
        internal Uri PageUri { get { return Uri; } }

        protected override string AccessUri
        {
            get { return WalkGuidanceAccessUri; }
        }
        /// <summary>
        /// Requires destination.latlon. destination.title is optional and sets the destination's
        /// title after the search result is built.
        /// </summary>
        public static WalkGuidanceNavigationMessage HandleQueryString(Uri uri)
        {
            WalkGuidanceNavigationMessage message = null;
            if (uri != default(Uri))
            {
                var queryParams = uri.ParseQueryString();
                if (queryParams.Count > 0 && queryParams.ContainsKey("destination.latlon"))
                {
                    message = new WalkGuidanceNavigationMessage(new SearchResult
                    {
                        Location = new GeoCoordinate().ParseFrom(queryParams["destination.latlon"])
                    });

                    if (queryParams.ContainsKey(TitleQueryKey))
                    {
                        message.Destination.Title = queryParams[TitleQueryKey];
                    }
                }
            }
            return message;
        }

        public override Uri MapUri(Uri uri)
        {
            if (CanHandle(uri))
            {
                // Always overwrites Current, setting it to null when the query lacks
                // destination.latlon, and passes the full query on to the page.
                NavigationMessage.Current = HandleQueryString(uri);
                return PageUri.FormatQueryString(uri.ParseQueryString());
            }

            return uri;
        }
    }
}
