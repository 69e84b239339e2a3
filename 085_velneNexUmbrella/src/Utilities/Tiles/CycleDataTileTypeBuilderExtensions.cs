/*
 * Opens the data-bound stage of a cycle tile. UsingData builds a CycleDataTileBuilder, lets the
 * callback configure it, and returns the original cycle builder so chaining continues at the cycle
 * level.
 */
using System;
using velneNex.Umbrella.Phone.Utilities.Core.Tiles.Layouts.Cycle;
using velneNex.Umbrella.Utilities.Tiles;

namespace velneNex.Umbrella.Utilities.Tiles
{
	public static class CycleDataTileTypeBuilderExtensions
	{
		public static ICycleTileBuilder UsingData<TData>( this ICycleTileBuilder builder, Action<ICycleDataTileBuilder<TData>> flipTileBuilder )
			where TData : class
		{
			var b = new CycleDataTileBuilder<TData>( builder );
			flipTileBuilder( b );
			return builder;
		}
	}
}
