using velneNex.Umbrella;
using velneNex.Umbrella.Services.Contract;
using Valraria.Entities;
using System.Reactive;

namespace Valraria.Client.Contracts
{
	/// <summary>
	/// Authenticated Valraria Service.
	/// </summary>
	public interface IAuthenticatedService
	{
		/// <summary>
		/// Get the authenticated user's videos.
		/// </summary>
		/// <returns>The current user's videos. Requires authentication.</returns>
		IAsyncValue<Video[]> GetCurrentUserVideos(int nbrMax = 30);
		/// <summary>
		/// Get information about a channel.
		/// </summary>
		IAsyncValue<Channel> GetChannel(string channelId);
		/// <summary>
		/// Get a channel's videos.
		/// </summary>
		/// <param name="nbrMax">Nbr of returned videos.</param>
		IAsyncValue<Video[]> GetChannelVideos(string channelId, int nbrMax = 30);
	}
}
