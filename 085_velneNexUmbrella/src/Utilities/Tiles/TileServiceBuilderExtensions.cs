/*
 * Fluent wrappers over ITileServiceBuilder that return the same builder, so tile types and the URI
 * mapper can be configured in one chained expression.
 */
using System;

namespace velneNex.Umbrella.Utilities.Tiles
{
  public static class TileServiceBuilderExtensions
  {
    /// <summary>
    /// Declares a new tile type.
    /// </summary>
    public static ITileServiceBuilder DeclareTileType(this ITileServiceBuilder serviceBuilder, string tileType, Action<ITileTypeBuilder> typeBuilder)
    {
      serviceBuilder.RegisterTileType(tileType, typeBuilder);
      return serviceBuilder;
    }

    public static ITileServiceBuilder ConfigureUpgradeUriMapper(this ITileServiceBuilder serviceBuilder, Func<Uri, ITileInstance> upgradeUriMapper)
    {
      serviceBuilder.UpgradeUriMapper = upgradeUriMapper;
      return serviceBuilder;
    }
  }
}
