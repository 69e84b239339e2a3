using velneNex.Umbrella;
using velneNex.Umbrella.Services.Contract;
using Valraria.Entities;
using System.Linq;
using System.Reactive;

namespace Valraria.Client.Contracts
{
	/// <summary>
	/// Valraria Videos Service.
	/// </summary>
	public interface IVideosService
	{
		/// <summary>
		/// Returns a user's videos.
		/// </summary>
		/// <param name="username">The user whos videos should be returned.</param>
		/// <returns>User's videos.</returns>
		IAsyncValue<Video[]> GetUserVideos(string username);

		/// <summary>
		/// Gets information about videos the authenticated user has worked with.
		/// </summary>
		/// <param name="sort">How to sort the result set.</param>
		/// <param name="page">Return this set of results (e.g. 3 returns results 51-100 if per_page is set to 50).</param>
		/// <param name="per_page">How many results should be returned per query. Defaults to 50. Maximum is 50.</param>
		/// <param name="summary_response">0 or 1. If set to 1, the video's description and user bio will both be truncated by default, though the full description and bio will continue to be appended onto the requested types as the <description> element. Note this parameter applies to video descriptions as well as user bios, and includes only description and bio.</param>
		/// <param name="full_response">0 or 1. If set to 1, the video's description and user bio will not be truncated. Note this parameter applies to video descriptions as well as user bios, and includes only description and bio.</param>
		/// <param name="token">oauth_consumer_key from the Consumer Key section of the app settings.</param>
		/// <param name="tokenSecret">The token secret for the user.</param>
		IAsyncValue<Video[]> GetAuthenticatedUserVideos(VideoSortEnum sort = VideoSortEnum.Default, int page = 1, int per_page = 25, int summary_response = 0, int full_response = 0, string token = null, string tokenSecret = null);
	}
}
