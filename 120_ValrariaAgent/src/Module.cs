/*
 * Adds tile-manager resolution to the container: Initialize installs FastResolver, while
 * InitializeFast instead registers a factory that builds a PhoneTileManager.
 */
using velneNex.Umbrella.Patterns.IoC;
using velneNex.Umbrella.Utilities.Tiles;
using velneNex.Umbrella.Utilities.Tiles.Managers;

namespace Valraria.Agent
{
  internal static class Module
  {
    public static void Initialize (Container container)
    {
      container.AddResolver(new FastResolver());
    }

    public static void InitializeFast (Container container)
    {
      container.Register<ITileManager>(c => new PhoneTileManager());
    }
  }
}
