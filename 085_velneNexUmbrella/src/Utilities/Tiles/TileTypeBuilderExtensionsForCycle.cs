/*
 * Declares a cycle tile type. The type builder handed to the lambda is wrapped in a
 * CycleTileBuilder, which records the cycle layout before the callback adds its own properties.
 */
using System;
using velneNex.Umbrella.Phone.Utilities.Core.Tiles.Layouts.Cycle;
using velneNex.Umbrella.Utilities.Tiles;

namespace velneNex.Umbrella.Utilities.Tiles
{
	public static class TileTypeBuilderExtensionsForCycle
	{
		public static ITileServiceBuilder DeclareCycleTile( this ITileServiceBuilder builder, string tileType, Action<ICycleTileBuilder> flipTileBuilder )
		{
			return builder.DeclareTileType(
				tileType,
				ttb => flipTileBuilder( new CycleTileBuilder( ttb ) ) );
		}
	}
}
