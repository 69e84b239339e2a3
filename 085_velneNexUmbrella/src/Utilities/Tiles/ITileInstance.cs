using System;

namespace velneNex.Umbrella.Utilities.Tiles
{
	/// <summary>
	/// An instance of a type of tile that exists on the OS
	/// </summary>
	public interface ITileInstance
	{
		/// <summary>
		/// Gets the tile URI.
		/// </summary>
		/// <value>The tile URI.</value>
		Uri TileUri { get; }

		/// <summary>
		/// Gets the type of the tile.
		/// </summary>
		/// <value>The type of the tile.</value>
		string TileType { get; }

		/// <summary>
		/// Gets the tile id.
		/// </summary>
		/// <value>The tile id.</value>
		string TileId { get; } 
	}
}
