/*
 * Declares a tile type with flip layout: the tile type builder is wrapped in a FlipTileBuilder,
 * which sets the layout property, before the caller's configuration callback runs.
 */
using System;
using velneNex.Umbrella.Utilities.Tiles.Layout.Flip;

namespace velneNex.Umbrella.Utilities.Tiles
{
    public static class TileTypeBuilderExtensionsForFlip
    {
        public static ITileServiceBuilder DeclareFlipTile(this ITileServiceBuilder builder, string tileType, Action<IFlipTileBuilder> flipTileBuilder)
        {
            return builder.DeclareTileType(tileType, ttb => flipTileBuilder(new FlipTileBuilder(ttb)));
        }
    }
}
