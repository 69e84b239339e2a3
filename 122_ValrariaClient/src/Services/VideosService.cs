using System.Globalization;
using velneNex.Umbrella;
using velneNex.Umbrella.Web.Query;
using Valraria.Client.Contracts;
using Valraria.Entities;

namespace Valraria.Client.Services
{
    /// <summary>
    /// A user's uploaded videos (valraria.videos.getUploaded): a named user's, or, without one,
    /// the user whose token signs the request.
    /// </summary>
    public class VideosService : ServiceBase, IVideosService
    {
        public VideosService(IQueryBuilderFactory queryBuilderFactory)
            : base(queryBuilderFactory)
        {
        }

        public IAsyncValue<Video[]> GetUserVideos(string username)
        {
            return Call<VideoResponse>("valraria.videos.getUploaded", null, null, "user_id", username)
                .Select(VideosOf);
        }

        public IAsyncValue<Video[]> GetAuthenticatedUserVideos(VideoSortEnum sort = VideoSortEnum.Default, int page = 1, int per_page = 25, int summary_response = 0, int full_response = 0, string token = null, string tokenSecret = null)
        {
            return Call<VideoResponse>("valraria.videos.getUploaded", token, tokenSecret,
                    "sort", sort.ToQueryValue(),
                    "page", page.ToString(CultureInfo.InvariantCulture),
                    "per_page", per_page.ToString(CultureInfo.InvariantCulture),
                    "summary_response", summary_response.ToString(CultureInfo.InvariantCulture),
                    "full_response", full_response.ToString(CultureInfo.InvariantCulture))
                .Select(VideosOf);
        }
    }
}
