/*
 * Declares the data-bound flip tile stage: a source factory, its resulting value, and links back
 * to the flip and type builders.
 */
using System;
using velneNex.Umbrella.Utilities.Tiles;

namespace velneNex.Umbrella.Utilities.Tiles
{
	public interface IFlipDataTileBuilder<TData>
		where TData : class
	{
		IFlipTileBuilder Parent { get; }
		ITileTypeBuilder TypeBuilder { get; }
		IAsyncValue<TData> SourceValue { get; }
		IFlipDataTileBuilder<TData> Source( Func<IAsyncValue<TData>> dataSource );
	}
}
