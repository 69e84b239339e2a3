using velneNex.Umbrella.Patterns.IoC;
using velneNex.Umbrella.Services.Contract.Settings;
using velneNex.Umbrella.Web.Query;
using Valraria.Client.Concurrency;
using Valraria.Client.Contracts;
using Valraria.Client.Services;

namespace Valraria.Client
{
    /// <summary>
    /// Registers the service's clients; the settings service and the schedulers must be in the
    /// container already.
    /// </summary>
    public class Module
    {
        public static void Initialize(Container container)
        {
            container.Register<IQueryBuilderFactory>(c => new QueryBuilderFactory(c, c.Resolve<IBackgroundSchedulerProvider<SchedulerScope>>().ServiceRequests()));
            container.Register<IApplicationSettings>(c => new ApplicationSettings(c.Resolve<ISettingsService<string>>()));
            container.Register<IChannelsService>(c => new ChannelsService(c.Resolve<IQueryBuilderFactory>()));
            container.Register<IVideosService>(c => new VideosService(c.Resolve<IQueryBuilderFactory>()));
            container.Register<IAuthenticatedService>(c => new AuthenticatedService(c.Resolve<IApplicationSettings>(), c.Resolve<IChannelsService>(), c.Resolve<IVideosService>()));
        }
    }
}
