using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Patterns.IoC;
using velneNex.Umbrella.Utilities.Tiles;
namespace Valraria.Tiles
{
	public class Module
	{
		public static void Initialize(Container container)
		{
			container.AddResolver(new FastResolver());
			// The tile service that the registrations declare their tiles to, over the app's or the agent's tile manager.
			container.Register<ITileService>(c => new TileService(c.Resolve<ITileManager>(), Schedulers.Default, c.Resolve<ISchedulers>().Dispatcher));
		}

		public static void InitializeFast(Container container)
		{
			// The tile and authenticated services are resolved from the container each time this
			// factory runs.
			container.Register<ITilesRegistrationService>(c => new TilesRegistrationService(c.Resolve<velneNex.Umbrella.Utilities.Tiles.ITileService>(), c.Resolve<Valraria.Client.Contracts.IAuthenticatedService>()));
		}
	}
}
