/*
 * Handles version 1.0 launch URIs: the URI scheme picks one of four page families and the path
 * picks the action within that family. Map actions go to the map, search or nearby pages, places
 * goes to place details, guidance-walk goes to walk guidance and directions goes to the directions
 * page, each carrying the incoming query. A null return tells the resolver nothing was mapped.
 * Place links are rewritten to carry the app's credentials before they are passed on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using Microsoft.Phone.Tasks;
using Nokia.Maps.OneWorld;
using Nokia.Maps.Services;


namespace Nokia.Maps.Navigation.Mapper.Protocol
{
    class V10ProtocolProcessor : ProtocolProcessorBase
    {
        const string MapProtocolScheme = "explore-maps";
        const string DirectionsProtocolScheme = "directions";
        const string PlacesProtocolScheme = "places";
        const string WalkGuidanceProtocolScheme = "guidance-walk";

        public override string Version
        {
            get { return "v1.0"; }
        }

        /// <summary>
        /// Scheme comparison ignores case. An unknown scheme or a null URI returns null.
        /// </summary>
        public override Uri Handle(Uri uri)
        {
            if (uri != default(Uri))
            {
                var query = uri.ParseQueryString();
                if (uri.Scheme.Equals(MapProtocolScheme, StringComparison.InvariantCultureIgnoreCase))
                {
                    return HandleMapUri(uri.AbsolutePath, query);
                }
                if (uri.Scheme.Equals(DirectionsProtocolScheme, StringComparison.InvariantCultureIgnoreCase))
                {
                    return HandleDirectionsUri(query);
                }
                if (uri.Scheme.Equals(PlacesProtocolScheme, StringComparison.InvariantCultureIgnoreCase))
                {
                    return HandlePlacesUri(uri.AbsolutePath, query);
                }
                if (uri.Scheme.Equals(WalkGuidanceProtocolScheme, StringComparison.InvariantCultureIgnoreCase))
                {
                    return HandleWalkGuidanceUri(uri.AbsolutePath, query);
                }
            }

            return default(Uri);
        }

        /// <summary>
        /// The action is the URI's absolute path with its slashes trimmed, so / maps to /Map and
        /// /search maps to /Search. An empty path or a null query returns null without a prompt. An
        /// unrecognised action first shows a message box and then returns null.
        /// </summary>
        private Uri HandleMapUri(string action, Dictionary<string, string>queryParams)
        {
            if (!String.IsNullOrEmpty(action) && queryParams != default(Dictionary<string, string>))
            {
                action = action.Trim(new char[] { '/' });
                if (String.IsNullOrEmpty(action))
                {
                    return (new Uri("/Map", UriKind.Relative)).FormatQueryString(queryParams);
                }
                else if (action.Equals("search", StringComparison.InvariantCultureIgnoreCase))
                {
                    return (new Uri("/Search", UriKind.Relative)).FormatQueryString(queryParams);
                }
                else if (action.Equals("nearby", StringComparison.InvariantCultureIgnoreCase))
                {
                    return (new Uri("/Nearby", UriKind.Relative)).FormatQueryString(queryParams);
                }
                else
                {
                    // also show a messagebox
                    MessageBox.Show(String.Format(CultureInfo.InvariantCulture, "Unsupported map action: {0}", action));
                }
            }
            return null;
        }

        private Uri HandlePlacesUri(string action, Dictionary<string, string> queryParams)
        {
            if (!String.IsNullOrEmpty(action) && queryParams != default(Dictionary<string, string>))
            {
                action = action.Trim(new char[] { '/' });
                if (String.IsNullOrEmpty(action))
                {
                    // Only a non-empty placeHref is replaced by its signed form. All other query
                    // values pass through to /PlaceDetails unchanged.
                    if (queryParams.ContainsKey("placeHref"))
                    {
                        string href = queryParams["placeHref"];
                        if (!string.IsNullOrEmpty(href))
                        {
                            queryParams.AddOrUpdate<string, string>("placeHref", SignPlacesHref(href));
                        }
                    }
                    return (new Uri("/PlaceDetails", UriKind.Relative)).FormatQueryString(queryParams);
                }
                else
                {
                    // also show a messagebox
                    MessageBox.Show(String.Format(CultureInfo.InvariantCulture, "Unsupported places action: {0}", action));
                }
            }
            return null;
        }

        private Uri HandleWalkGuidanceUri(string action, Dictionary<string, string> queryParams)
        {
            if (!string.IsNullOrEmpty(action) && queryParams != default(Dictionary<string, string>))
            {
                action = action.Trim(new char[] { '/' });
                // Only a bare path maps to /WalkGuidance. Any named action is reported in a
                // message box and yields null.
                if (string.IsNullOrEmpty(action))
                {
                    return (new Uri("/WalkGuidance", UriKind.Relative)).FormatQueryString(queryParams);
                }
                else
                {
                    MessageBox.Show(string.Format(CultureInfo.InvariantCulture, "Unsupported walk guidance action: {0}", action));
                }
            }

            return null;
        }

        /// <summary>
        /// Ignores the path entirely, so every directions URI maps to /Directions with its full
        /// query.
        /// </summary>
        private Uri HandleDirectionsUri(Dictionary<string, string> queryParams)
        {
            return (new Uri("/Directions", UriKind.Relative)).FormatQueryString(queryParams);
        }

        /// <summary>
        /// Re-attaches the href's own query with app_id and app_code added or replaced from the
        /// AppID and AppToken application resources. Example: for an href whose query is a=1, the
        /// text before '?' is kept and a, app_id and app_code are formatted back on. A relative
        /// href makes the Uri constructor throw.
        /// </summary>
        private string SignPlacesHref(string href)
        {
            Uri tempuri = new Uri(href, UriKind.Absolute);
            Dictionary<string, string> queryParams = tempuri.ParseQueryString();
            queryParams.AddOrUpdate<string, string>("app_id", (System.Windows.Application.Current.Resources).GetResource<string>("AppID", "0"));
            queryParams.AddOrUpdate<string, string>("app_code", (System.Windows.Application.Current.Resources).GetResource<string>("AppToken", "0"));
            int queryStart = tempuri.OriginalString.IndexOf('?');
            string baseHref = queryStart < 0 ? tempuri.OriginalString : tempuri.OriginalString.Remove(queryStart);
            return (new Uri(baseHref, UriKind.Absolute)).FormatQueryString(queryParams).OriginalString;
        }
    }
}
