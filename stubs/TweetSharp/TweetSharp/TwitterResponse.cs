// Stands in for TweetSharp's TwitterResponse: the HTTP status of a request.
using System.Net;

namespace TweetSharp
{
    public class TwitterResponse
    {
        public TwitterResponse(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; private set; }
    }
}
