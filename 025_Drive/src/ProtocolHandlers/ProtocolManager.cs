/*
 * Picks the handler for an incoming protocol URI by checking markers in a fixed order, and returns
 * null when none applies.
 */
using Drive.FrameworkExtensions;
using Drive.Utils;

namespace Drive.ProtocolHandlers
{
    public class ProtocolManager
    {
        public static IProtocolHandler GetProtocolHandler(string originalURI)
        {
            string uri = InternalUriHelper.PrepareUri(originalURI, true);

            // The markers are tested on the raw URI, while the handlers get the prepared one; a
            // URI with both markers takes this first branch.
            if (originalURI.Contains("_default"))
            {
                return new DefaultProtocolHandler(uri, true);
            }

            if (originalURI.Contains("ms-drive-to"))
            {
                return new DefaultProtocolHandler(uri, false);
            }

            if (App2AppProtocolHandler.Match(uri))
            {
                return new App2AppProtocolHandler(uri);
            }

            return null;
        }
    }
}
