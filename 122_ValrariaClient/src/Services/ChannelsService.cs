using System.Globalization;
using velneNex.Umbrella;
using velneNex.Umbrella.Web.Query;
using Valraria.Client.Contracts;
using Valraria.Entities;

namespace Valraria.Client.Services
{
    /// <summary>
    /// A channel's information (valraria.channels.getInfo) and videos (valraria.channels.getVideos).
    /// </summary>
    public class ChannelsService : ServiceBase, IChannelsService
    {
        public ChannelsService(IQueryBuilderFactory queryBuilderFactory)
            : base(queryBuilderFactory)
        {
        }

        public IAsyncValue<Video[]> GetVideos(string channelId)
        {
            return GetAuthenticatedVideos(channelId);
        }

        public IAsyncValue<Channel> Get(string channelId)
        {
            return GetAuthenticatedInfos(channelId);
        }

        public IAsyncValue<Video[]> GetAuthenticatedVideos(string channelId, string userId = null, int page = 1, int perPage = 50, int summaryResponse = 0, int fullResponse = 0, string token = null, string tokenSecret = null)
        {
            return Call<VideoResponse>("valraria.channels.getVideos", token, tokenSecret,
                    "channel_id", channelId,
                    "user_id", userId,
                    "page", page.ToString(CultureInfo.InvariantCulture),
                    "per_page", perPage.ToString(CultureInfo.InvariantCulture),
                    "summary_response", summaryResponse.ToString(CultureInfo.InvariantCulture),
                    "full_response", fullResponse.ToString(CultureInfo.InvariantCulture))
                .Select(VideosOf);
        }

        public IAsyncValue<Channel> GetAuthenticatedInfos(string channelId, string token = null, string tokenSecret = null)
        {
            return Call<ChannelResponse>("valraria.channels.getInfo", token, tokenSecret, "channel_id", channelId)
                .Select(response => response.Channel);
        }
    }
}
