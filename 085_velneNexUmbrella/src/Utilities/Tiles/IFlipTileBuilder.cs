/*
 * Declares the flip tile stage, which exposes the tile type builder it extends.
 */
namespace velneNex.Umbrella.Utilities.Tiles
{
	public interface IFlipTileBuilder
	{
		ITileTypeBuilder Parent { get; }
	}
}
