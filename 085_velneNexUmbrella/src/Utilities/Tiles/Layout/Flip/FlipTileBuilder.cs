/*
 * Wraps a tile type builder for flip tiles. Constructing it immediately sets "Tile.Layout" to
 * "FlipLayout" on that builder, before any other property is added.
 */
namespace velneNex.Umbrella.Utilities.Tiles.Layout.Flip
{
    class FlipTileBuilder : IFlipTileBuilder
    {
        private ITileTypeBuilder parentBuilder;

        public FlipTileBuilder(ITileTypeBuilder parentBuilder)
        {
            this.parentBuilder = parentBuilder;
            parentBuilder.AddProperty("Tile.Layout", "FlipLayout");
        }

        public ITileTypeBuilder Parent
        {
            get { return parentBuilder; }
        }
    }
}
