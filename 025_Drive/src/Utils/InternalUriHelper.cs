/*
 * Translates between Destination and route-setting objects and the key/value parameters of app
 * URIs. ToQueryString flattens a destination into an encoded query with the view preset to route
 * preview. GetDestination decodes the values and rebuilds the destination and its Address. The
 * validation helpers never throw on bad input; they record a message per parameter name in an
 * errors dictionary the caller supplies. PopulateRouteSettings copies only the route options
 * present in the URI, leaving the others untouched.
 */
namespace Drive.Utils
{
    using System;    
    using System.Collections.Generic;
    using System.Device.Location;
    using System.Globalization;
    using Drive.Entities;
    using Drive.FrameworkExtensions;
    using Drive.Services.Interfaces;
    using Nokia.NMAA;

    /// <summary>
    /// External URIs:
    ///     -   motion://
    ///     -   tel://
    ///     -   mailto://
    /// 
    /// Internal URIs:
    ///     -   /View/StandardPage.xaml?view={blank_preview|preview|navigation
    ///                                  |myroute|searchhistory|POIInformation
    ///                                  |errorreport (taken out from release 1693.01 forward. See DRVWP-7767)}&destination.latitude={}
    ///             ... &destination.longitude={}&destination.name={}&destination.address.statecode
    ///             ={}&destination.address.street={}&destination.address.houseno={}&destination.address.district
    ///             ={}&destination.address.city={}&destination.address.state={}&destination.address.country={}
    ///             &destination.address.postcode={}&destination.uri={}
    /// </summary>    
    public static class InternalUriHelper
    {
         /// <summary>
        /// The key for the associated view type.
        /// </summary>
        public const string VIEWTYPE_KEY = "view";

        /// <summary>
        /// Sets the view type associated with an image destination to RoutePreview
        /// </summary>
        public const string VIEWTYPE_ROUTEPREVIEW = "preview";

        /// <summary>
        /// Sets the view type associated with an image destination to Navigation
        /// </summary>
        public const string VIEWTYPE_NAVIGATION = "navigation";

        /// <summary>
        /// Sets the view type associated with an image destination to MyCommute
        /// Note that we are not handling the myCommute View.
        /// </summary>
        public const string VIEWTYPE_MYROUTE = "myroute";

        /// <summary>
        /// Sets the view type associated with an image destination to Car Location
        /// Introduced to support Tiles
        /// </summary>
        public const string VIEWTYPE_MYCARLOCATION = "mycarlocation";

        /// <summary>
        /// Returns a <see cref=": GeoCoordinate"/> that represents the Start Point.
        /// </summary>
        /// <param name="uriArgs">The <see cref=": IDictionary<string, string>"/> from where the information is obtain.
        /// </param>
        /// <returns>Returns a <see cref=": GeoCoordinate"/></returns>
        public static GeoCoordinate GetStartPoint(this IDictionary<string, string> uriArgs)
        {
            // Reads the start point from the "start.latitude" and "start.longitude" keys.
            return uriArgs.GetCoordinate("start.latitude", "start.longitude");
        }

        /// <summary>
        /// Validate destination information
        /// </summary>
        /// <param name="uriArgs">The <see cref=": IDictionary<string, string>"/> from where the information is obtain.
        /// </param>
        /// <returns>boolean value indicating whether destination is valid or not</returns>        
        public static bool HasValidTargetDestination(this IDictionary<string, string> uriArgs)
        {
            // DRVWP-5068: Must validate that url is a destination url with valid coordinates
            double? latitude = uriArgs.GetDouble("destination.latitude");
            // Both values must parse, and the ranges are inclusive: latitude 90 and longitude -180
            // pass, latitude 90.5 or a missing longitude returns false.
            double? logitude = uriArgs.GetDouble("destination.longitude");
            if (latitude.HasValue && logitude.HasValue && (latitude.Value >= -90.0 && latitude.Value <= 90.0) &&
                (logitude.Value >= -180.0 && logitude.Value <= 180.0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Coordinates are written with the invariant culture, so the decimal point is always '.',
        /// which matches the invariant parsing in TryParseDouble. The "destination.address.state"
        /// key carries Address.Township, and GetAddress maps it back the same way.
        /// </summary>
        public static string ToQueryString(this Destination destination)
        {
            // Note: sync this with ModuleOneBox
            // sync all keys with SnapPoint
            var urlParams = new Dictionary<string, string>
            {
                { "destination.name", destination.AddressTitle },
                { "destination.latitude", destination.Position.Latitude.ToString(CultureInfo.InvariantCulture) },
                { "destination.longitude", destination.Position.Longitude.ToString(CultureInfo.InvariantCulture) },
                { "destination.address.street", destination.Address.StreetName },
                { "destination.address.houseno", destination.Address.HouseNumber },
                { "destination.address.district", destination.Address.District },
                { "destination.address.county", destination.Address.County },
                { "destination.address.city", destination.Address.City },
                { "destination.address.state", destination.Address.Township },
                { "destination.address.country", destination.Address.Country },
                { "destination.address.postcode", destination.Address.PostCode },
                { "destination.hashCode", destination.GetCustomHashCode().ToString() },
                { "destination.address.statecode", destination.Address.StateCode },
                { "destination.address.countrycode", destination.Address.CountryCode },
                { VIEWTYPE_KEY, VIEWTYPE_ROUTEPREVIEW }
            };

            // The joined string is URL-encoded as a whole, including its separators, so it can
            // travel as a single value inside another URI.
            return HttpUtility.UrlEncode(urlParams.ToQueryString());
        }

        public static Destination GetDestination(this IDictionary<string, string> uriArgs)
        {
            // Values are decoded into a new dictionary, so the caller's dictionary is left
            // unchanged.
            var urlParams = new Dictionary<string, string>();

            foreach (var key in uriArgs.Keys)
            {
                urlParams[key] = HttpUtility.UrlDecode(uriArgs[key]);
            }

            var destination = new Destination
            {
                Address = GetAddress(urlParams),
                Position = urlParams.GetCoordinate("destination.latitude", "destination.longitude"),
                CustomTitle = urlParams.GetString("destination.name")
            };
            // With no name given, the destination is typed as a street address.
            if (string.IsNullOrEmpty(destination.CustomTitle))
            {
                destination.Type = "Street";
            }
            return destination;
        }

        /// <summary>
        /// Returns the URI depending on schema it to be processed
        /// </summary>
        /// <param name="uri">Inbound URI</param>
        /// <param name="decodeUri">Indicator if URI is to be decoded</param>
        /// <returns>returns the URI depending on the schema</returns>
        public static string PrepareUri(string uri, bool decodeUri)
        {
            // Strips a leading "/Protocol?"; for example, "/Protocol?view=preview" becomes
            // "view=preview", and other URIs pass through unchanged. The uri must not be null.
            const string uriSchemaToBeHandled = "/Protocol?";
            if (uri.StartsWith(uriSchemaToBeHandled))
            {
                uri = uri.Substring(uriSchemaToBeHandled.Length);
            }

            return decodeUri ? HttpUtility.UrlDecode(uri) : uri;
        }

        public static void ValidateViewType(
            IList<string> supportedViews,
            IDictionary<string, string> parameters,
            IDictionary<string, string> errors)
        {
            var viewType = parameters.GetString(VIEWTYPE_KEY);
            // A missing view key is accepted; only a present value outside supportedViews records
            // an error, and the indexer replaces any earlier message under that key.
            if (viewType != null && !supportedViews.Contains(viewType))
            {
                errors[VIEWTYPE_KEY] = string.Format("Target view: {0} is not supported", viewType);
            }
        }

        public static void TryGetDouble(
            IDictionary<string, string> errors,
            IDictionary<string, string> parameters,
            string paramName,
            Func<double, bool> rangePredicate)
        {
            string paramString;
            // Absence is reported as "Missing parameter" without parsing. errors.Add throws if the
            // name already has an entry, so each parameter may be checked only once per errors
            // dictionary.
            if (!parameters.TryGetValue(paramName, out paramString))
            {
                errors.Add(paramName, "Missing parameter");
                return;
            }

            TryParseDouble(paramName, paramString, rangePredicate, errors);
        }

        public static void TryParseDouble(
            string paramName,
            string paramString,
            Func<double, bool> rangePredicate,
            IDictionary<string, string> errors)
        {
            double value;
            // Invariant culture with NumberStyles.Float: "52.5" and "5.25e1" parse, while "52,5"
            // fails.
            if (!double.TryParse(paramString, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                errors.Add(paramName, string.Format("Cannot parse string: {0}", paramString));
                return;
            }

            // At most one entry per parameter: a value that fails to parse is never range-checked.
            if (!rangePredicate(value))
            {
                errors.Add(paramName, string.Format("Parameter is out of range: {0}", value));
            }
        }

        /// <summary>
        /// Both coordinates are checked independently, so one call can add up to two errors.
        /// </summary>
        public static void TryParseDestination(IDictionary<string, string> parameters, IDictionary<string, string> errors)
        {
            // Just check we can parse
            TryGetDouble(errors, parameters, "destination.latitude", x => x >= -90 && x <= 90);
            TryGetDouble(errors, parameters, "destination.longitude", x => x >= -180 && x <= 180);
        }

        private static Address GetAddress(IDictionary<string, string> uriArgs)
        {
            // Each URI key fills one Address field; "destination.address.state" fills Township.
            var address = new Address
            {
                StateCode = uriArgs.GetString("destination.address.statecode"),
                Country = uriArgs.GetString("destination.address.country"),
                District = uriArgs.GetString("destination.address.district"),
                City = uriArgs.GetString("destination.address.city"),
                PostCode = uriArgs.GetString("destination.address.postcode"),
                StreetName = uriArgs.GetString("destination.address.street"),
                HouseNumber = uriArgs.GetString("destination.address.houseno"),
                Township = uriArgs.GetString("destination.address.state"),
                CountryCode = uriArgs.GetString("destination.address.countrycode")
            };
            return address;
        }

        /// <summary>
        /// A route option changes only when its key gives a value; otherwise the current setting in
        /// routeSettings stays.
        /// </summary>
        public static void PopulateRouteSettings(this IDictionary<string,string> uriArgs, IRouteSettingsService routeSettings)
        {
            var routeType = GetRouteType(uriArgs);
            if (routeType.HasValue)
            {
                routeSettings.RouteType = routeType.Value;
            }

            bool? allowFerries = uriArgs.GetBoolean("route.allowFerries");
            if (allowFerries.HasValue)
            {
                routeSettings.AllowFerries = allowFerries.Value;
            }

            // The URI key says highways, but it sets AllowMotorways.
            bool? allowMotorways = uriArgs.GetBoolean("route.allowHighways");
            if (allowMotorways.HasValue)
            {
                routeSettings.AllowMotorways = allowMotorways.Value;
            }

            bool? allowRailFerries = uriArgs.GetBoolean("route.allowRailFerries");
            if (allowRailFerries.HasValue)
            {
                routeSettings.AllowRailFerries = allowRailFerries.Value;
            }

            bool? allowTollRoads = uriArgs.GetBoolean("route.allowTollroads");
            if (allowTollRoads.HasValue)
            {
                routeSettings.AllowTollRoads = allowTollRoads.Value;
            }

            bool? allowTunnels = uriArgs.GetBoolean("route.allowTunnels");
            if (allowTunnels.HasValue)
            {
                routeSettings.AllowTunnels = allowTunnels.Value;
            }

            bool? allowUnpaveRoads = uriArgs.GetBoolean("route.allowUnpavedRoads");
            if (allowUnpaveRoads.HasValue)
            {
                routeSettings.AllowUnpavedRoads = allowUnpaveRoads.Value;
            }
        }

        private static TRouteType? GetRouteType(IDictionary<string, string> uriArgs)
        {
            // Matching is exact and case-sensitive on three words; any other text, or no key,
            // gives null, and the route type is then left as it is.
            var routeTypeString = uriArgs.GetString("route.type");
            if (routeTypeString != null)
            {
                switch (routeTypeString)
                {
                    case "fastest":
                        return TRouteType.rtFastest;
                    case "shortest":
                        return TRouteType.rtShortest;
                    case "optimized":
                        return TRouteType.rtOptimized;
                }
            }

            return null;
        }
    }
}
