using System.Collections.Generic;
using Drive.Utils;

namespace Drive.ProtocolHandlers
{
    /// <summary>
    /// The app's own start address (/_default?view=...) and the phone's drive-to launch
    /// (ms-drive-to:?destination.latitude=...&amp;destination.longitude=...). Every parameter is passed
    /// on; a view the app doesn't have, or a drive-to launch without a valid destination, is an error.
    /// Without a view the default start shows navigation (or the route preview when it names a
    /// destination) and a drive-to launch shows the route preview.
    /// </summary>
    public class DefaultProtocolHandler : IProtocolHandler
    {
        private static readonly IList<string> SupportedViews = new[]
        {
            InternalUriHelper.VIEWTYPE_ROUTEPREVIEW, InternalUriHelper.VIEWTYPE_NAVIGATION,
            InternalUriHelper.VIEWTYPE_MYROUTE, InternalUriHelper.VIEWTYPE_MYCARLOCATION
        };

        private readonly string uri;
        private readonly bool isDefault;

        public DefaultProtocolHandler(string uri, bool isDefault)
        {
            this.uri = uri;
            this.isDefault = isDefault;
        }

        public IDictionary<string, string> TryParseParameters(out IDictionary<string, string> errors)
        {
            errors = new Dictionary<string, string>();
            int query = uri.IndexOf('?');
            IDictionary<string, string> parameters = query < 0 ? new Dictionary<string, string>() : UriParamHelper.ParseURIParameters(uri.Substring(query));
            bool hasDestination = parameters.ContainsKey("destination.latitude") || parameters.ContainsKey("destination.longitude");

            InternalUriHelper.ValidateViewType(SupportedViews, parameters, errors);
            if (!isDefault || hasDestination)
            {
                InternalUriHelper.TryParseDestination(parameters, errors);
            }
            if (!parameters.ContainsKey(InternalUriHelper.VIEWTYPE_KEY))
            {
                parameters[InternalUriHelper.VIEWTYPE_KEY] = isDefault && !hasDestination
                    ? InternalUriHelper.VIEWTYPE_NAVIGATION : InternalUriHelper.VIEWTYPE_ROUTEPREVIEW;
            }
            return parameters;
        }
    }
}
