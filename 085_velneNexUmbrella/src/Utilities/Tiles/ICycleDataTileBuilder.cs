/*
 * Declares the data-bound cycle tile stage: a source factory, its resulting value, and links back
 * to the cycle and type builders.
 */
using System;
using velneNex.Umbrella.Utilities.Tiles;

namespace velneNex.Umbrella.Utilities.Tiles
{
	public interface ICycleDataTileBuilder<TData>
		where TData : class
	{
		ICycleTileBuilder Parent { get; }
		ITileTypeBuilder TypeBuilder { get; }
		IAsyncValue<TData> SourceValue { get; }
		ICycleDataTileBuilder<TData> Source( Func<IAsyncValue<TData>> dataSource );
	}
}
