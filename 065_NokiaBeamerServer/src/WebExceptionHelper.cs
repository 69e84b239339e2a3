using System;
using System.Net;
using System.Net.Http;

namespace Nokia.Beamer.Server
{
    /// <summary>
    /// Helps to extract the HttpStatusCode and StatusDescription from a WebException
    /// </summary>
    public class WebExceptionHelper
    {
        /// <summary>
        /// Inspects the given Exception and tries to extract the http status code and status description from it in case it is a WebException
        /// </summary>
        /// <param name="e">Exception to inspect.</param>
        /// <param name="statusCode">Http status code of the WebException or HttpStatusCode.OK if exception could not be parsed.</param>
        /// <param name="description">Http status description of the WebException or null if exception could not be parsed.</param>
        /// <returns>True if exception was successfully parsed, otherwise false.</returns>
        public static bool GetStatusAndCodeDescription(Exception e, out HttpStatusCode statusCode, out string description)
        {
            // Out parameters must be set on every path, so the failure values are assigned first
            // and overwritten only once an HTTP response is found.
            statusCode = HttpStatusCode.OK;
            description = null;

            if (e != null)
            {
                if (e is WebException)
                {
                    WebException we = e as WebException;

                    if (we.Response != null)
                    {
                        // Only an HttpWebResponse exposes a status code and text; any other
                        // response type falls through to false.
                        if (we.Response is HttpWebResponse)
                        {
                            HttpWebResponse webResponse = we.Response as HttpWebResponse;
                            statusCode = webResponse.StatusCode;
                            description = webResponse.StatusDescription;
                            return true;
                        }
                    }
                }
            }

            // Null input, non-web exceptions and responseless web exceptions all end here with the
            // defaults.
            return false;
        }
    }
}
