using System;
using System.Reactive.Linq;
using velneNex.Umbrella;
using Valraria.Client.Contracts;
using Valraria.Entities;

namespace Valraria.Client.Services
{
    /// <summary>
    /// The channels and videos services, signed with the token and secret that the application
    /// settings hold for the signed-in user.
    /// </summary>
    public class AuthenticatedService : IAuthenticatedService
    {
        private readonly IApplicationSettings _settings;
        private readonly IChannelsService _channels;
        private readonly IVideosService _videos;

        public AuthenticatedService(IApplicationSettings settings, IChannelsService channels, IVideosService videos)
        {
            _settings = settings;
            _channels = channels;
            _videos = videos;
        }

        public IAsyncValue<Video[]> GetCurrentUserVideos(int nbrMax = 30)
        {
            return WithToken((token, secret) => _videos.GetAuthenticatedUserVideos(per_page: nbrMax, token: token, tokenSecret: secret));
        }

        public IAsyncValue<Channel> GetChannel(string channelId)
        {
            return WithToken((token, secret) => _channels.GetAuthenticatedInfos(channelId, token, secret));
        }

        public IAsyncValue<Video[]> GetChannelVideos(string channelId, int nbrMax = 30)
        {
            return WithToken((token, secret) => _channels.GetAuthenticatedVideos(channelId, perPage: nbrMax, token: token, tokenSecret: secret));
        }

        private IAsyncValue<T> WithToken<T>(Func<string, string, IObservable<T>> call)
        {
            return _settings.AuthentificationToken.Take(1)
                .Zip(_settings.AuthentificationTokenSecret.Take(1), (token, secret) => new { token, secret })
                .SelectValue(t => call(t.token, t.secret));
        }
    }
}
