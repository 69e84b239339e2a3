using System;
using System.Reactive;

namespace velneNex.Umbrella.Utilities.Tiles
{
	/// <summary>
	/// Creates, lists and removes tiles on the OS.
	/// </summary>
	public interface ITileManager
	{
		/// <summary>
		/// Gets or sets the upgrade URI mapper.
		/// </summary>
		/// <value>The upgrade URI mapper.</value>
		Func<Uri, ITileInstance> UpgradeUriMapper { get; set; }

		/// <summary>
		/// Builds the tile.
		/// </summary>
		/// <param name="def">The def.</param>
		IAsyncValue<Unit> BuildTile( ITileDefinition def );

		/// <summary>
		/// Gets the tiles.
		/// </summary>
		IAsyncValue<ITileInstance[]> GetTiles();

		/// <summary>
		/// Removes the tile.
		/// </summary>
		/// <param name="def">The def.</param>
		IAsyncValue<Unit> RemoveTile( ITileInstance def );
	}
}
