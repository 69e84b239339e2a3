using velneNex.Umbrella;
using velneNex.Umbrella.Services.Contract;
using Valraria.Entities;
using System.Linq;
using System.Reactive;

namespace Valraria.Client.Contracts
{
	/// <summary>
	/// Valraria Channels Services.
	/// </summary>
	public interface IChannelsService
	{
		/// <summary>
		/// Gets Videos contained in a channel.
		/// </summary>
		/// <param name="channelId">Channel id.</param>
		/// <returns>The channel's videos.</returns>
		IAsyncValue<Video[]> GetVideos(string channelId);

		/// <summary>
		/// Returns information about a channel, including the channel owner.
		/// </summary>
		/// <param name="channelId">Channel id.</param>
		/// <returns><see cref="Valraria.Entities.Channel"/></returns>
		IAsyncValue<Channel> Get(string channelId);

		/// <summary>
		/// Get the videos in a given channel.
		/// </summary>
		/// <param name="userId">Unique identifier or "username" attribute for the User.</param>
		/// <param name="page">Return this set of results (e.g. 3 returns results 51-100 if per_page is set to 50).</param>
		/// <param name="perPage">How many results should be returned per query. Defaults to 50. Maximum is 50.</param>
		/// <param name="summaryResponse">0 or 1. If set to 1, the video's description and user bio will both be truncated by default, though the full description and bio will continue to be appended onto the requested types as the <description> element. Note this parameter applies to video descriptions as well as user bios, and includes only description and bio.</param>
		/// <param name="fullResponse">0 or 1. If set to 1, the video's description and user bio will not be truncated. Note this parameter applies to video descriptions as well as user bios, and includes only description and bio.</param>
		/// <param name="token">oauth_consumer_key from the Consumer Key section of the app settings.</param>
		/// <param name="tokenSecret">The token secret for the user.</param>
		/// <returns>Videos from a channel. If there is no token token provided it will use the public filter.</returns>
		IAsyncValue<Video[]> GetAuthenticatedVideos(string channelId, string userId = null, int page = 1, int perPage = 50, int summaryResponse = 0, int fullResponse = 0, string token = null, string tokenSecret = null);

		/// <summary>
		/// Gets information about a channel, including the channel owner.
		/// </summary>
		/// <param name="channelId">Channel id.</param>
		/// <param name="token">oauth_consumer_key from the Consumer Key section of the app settings.</param>
		/// <param name="tokenSecret">The token secret for the user.</param>
		/// <returns>The channel infos.</returns>
		IAsyncValue<Channel> GetAuthenticatedInfos(string channelId, string token = null, string tokenSecret = null);
	}
}
