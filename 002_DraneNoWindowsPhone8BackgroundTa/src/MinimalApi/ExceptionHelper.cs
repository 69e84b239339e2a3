/*
 * Decides whether a failed web request should count as a timeout. It checks the failure status
 * first, and then the HTTP status of any response that came back.
 */
using System.Net;

namespace DraneNo.WindowsPhone8.BackgroundTask.MinimalApi
{
    public static class ExceptionHelper
    {
        public static bool IsTimeoutException(this WebException ex)
        {
            // these are timeout ugly timeout exceptions
            if (ex.Status == WebExceptionStatus.Timeout)
                return true;

            // Any failure that brings no response is classed as a timeout, whatever its status, so
            // connection failures that return nothing also count.
            if (ex.Response == null)
                return true;

            var webResponse = ex.Response as HttpWebResponse;
            if (webResponse != null)
            {
                if (webResponse.StatusCode == HttpStatusCode.GatewayTimeout)
                    return true;

                if (webResponse.StatusCode == HttpStatusCode.RequestTimeout)
                    return true;

                if (webResponse.ContentLength == 0 && webResponse.Headers.Count == 0 && webResponse.StatusCode == HttpStatusCode.NotFound)
                    return true;
            }

            return false;
        }
    }
}
