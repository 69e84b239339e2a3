/*
 * A WebException that also carries the response body text and an HTTP status code.
 */
using System.Net;

namespace velneNex.Umbrella.Web
{
    public class WebExceptionWithResponse : WebException
    {
        public string ResponsePayload { get; private set; }

        public HttpStatusCode StatusCode { get; private set; }

        /// <summary>
        /// exc must not be null, since its Status and Response are read for the base constructor.
        /// </summary>
        public WebExceptionWithResponse(string message, WebException exc, string responsePayload)
            : base(message, exc, exc.Status, exc.Response)
        {
            ResponsePayload = responsePayload;
            var httpWebResponse = exc.Response as HttpWebResponse;
            if (httpWebResponse != null)
            {
                StatusCode = httpWebResponse.StatusCode;
            }
            else
            {
                // When there is no HTTP response, such as after a connection failure, the status
                // is reported as 500.
                StatusCode = HttpStatusCode.InternalServerError;
            }
        }
    }
}
