/*
 * Declares the cycle tile stage, which exposes the tile type builder it extends.
 */
namespace velneNex.Umbrella.Utilities.Tiles
{
	public interface ICycleTileBuilder
	{
		ITileTypeBuilder Parent { get; }
	}
}
