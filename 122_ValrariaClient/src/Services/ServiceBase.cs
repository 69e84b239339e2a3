using System;
using System.Reactive.Linq;
using velneNex.Umbrella;
using velneNex.Umbrella.Web.Query;
using Valraria.Client.Helpers;
using Valraria.Entities;

namespace Valraria.Client.Services
{
    /// <summary>
    /// Calls one method of the service's REST v2 API: a GET of the API address with the method's
    /// name, its parameters and format=json, signed for the application and the user's token
    /// when there is one. The reply is read by the registered serializer; a reply whose stat is
    /// not "ok" fails with the service's message.
    /// </summary>
    public abstract class ServiceBase
    {
        private const string ApiAddress = "http://valraria.com/api/rest/v2/";
        // The application's key and secret, as the app's own requests (OAuthBase) sign them.
        private const string ConsumerKey = "YOUR_CONSUMER_KEY";
        private const string ConsumerSecret = "YOUR_CONSUMER_SECRET";

        private readonly IQueryBuilderFactory _queryBuilderFactory;

        protected ServiceBase(IQueryBuilderFactory queryBuilderFactory)
        {
            _queryBuilderFactory = queryBuilderFactory;
        }

        protected IAsyncValue<T> Call<T>(string method, string token, string tokenSecret, params string[] parameters)
            where T : BaseResponse
        {
            return AsyncValue.Defer(() =>
            {
                var query = _queryBuilderFactory.Get(new Uri(ServiceAddress.Map(ApiAddress)))
                    .Param("method", method)
                    .Param("format", "json");
                for (var i = 0; i + 1 < parameters.Length; i += 2)
                {
                    query.Param(parameters[i], parameters[i + 1]);
                }
                return query.Sign(ConsumerKey, ConsumerSecret, token, tokenSecret)
                    .ToQuery()
                    .Deserialize<T>()
                    .Select(response =>
                    {
                        if (response.Status != "ok")
                        {
                            throw new InvalidOperationException(response.Error != null ? response.Error.Message : method + " failed");
                        }
                        return response;
                    });
            });
        }

        protected static Video[] VideosOf(VideoResponse response)
        {
            return response.Video == null || response.Video.Videos == null ? new Video[0] : response.Video.Videos;
        }
    }
}
