/*
 * Runs a data-driven configuration callback on a new FlipDataTileBuilder over the flip builder,
 * then returns the original flip builder so static setters can follow.
 */
using System;
using velneNex.Umbrella.Utilities.Tiles.Layouts.Flip;

namespace velneNex.Umbrella.Utilities.Tiles
{
    public static class FlipDataTileTypeBuilderExtensions
    {
        public static IFlipTileBuilder UsingData<TData>(this IFlipTileBuilder builder, Action<IFlipDataTileBuilder<TData>> flipTileBuilder)
            where TData : class
        {
            FlipDataTileBuilder<TData> dataBuilder = new FlipDataTileBuilder<TData>(builder);
            flipTileBuilder(dataBuilder);
            return builder;
        }
    }
}
