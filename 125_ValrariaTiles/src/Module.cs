using velneNex.Umbrella.Patterns.IoC;
namespace Valraria.Tiles
{
	public class Module
	{
		public static void Initialize(Container container)
		{
			container.AddResolver(new FastResolver());
		}

		public static void InitializeFast(Container container)
		{
			// The tile and authenticated services are resolved from the container each time this
			// factory runs.
			container.Register<ITilesRegistrationService>(c => new TilesRegistrationService(c.Resolve<velneNex.Umbrella.Utilities.Tiles.ITileService>(), c.Resolve<Valraria.Client.Contracts.IAuthenticatedService>()));
		}
	}
}
