using System;
using System.Reactive;
using velneNex.Umbrella.Utilities.Tiles.Managers;

namespace velneNex.Umbrella.Utilities.Tiles
{
	/// <summary>
	///   Build, manage, and query tiles installed by this application
	/// </summary>
	public interface ITileService
	{
		/// <summary>
		///   Build a new set of tiles from the builder.
		/// </summary>
		void Build( Action<ITileServiceBuilder> builder );

		/// <summary>
		///   Gets the pinned tiles.
		/// </summary>
		IAsyncValue<ITileInstance[]> GetPinnedTiles();

		/// <summary>
		/// Observes the tile visibility.
		/// </summary>
		/// <param name="tileType">Type of the tile.</param>
		/// <param name="tileId">The tile id.</param>
		IObservable<bool> ObserveTileVisibility( string tileType, string tileId );

		/// <summary>
		/// Pins the tile.
		/// </summary>
		/// <param name="tileType">Type of the tile.</param>
		/// <param name="tileId">The tile id.</param>
		IAsyncValue<Unit> PinTile( string tileType, string tileId );

		/// <summary>
		/// Unpins the tile.
		/// </summary>
		/// <param name="tileType">Type of the tile.</param>
		/// <param name="tileId">The tile id.</param>
		/// <returns>observable returning the id of the unpinned tile</returns>
		IObservable<string> UnpinTile( string tileType, string tileId = null );

		/// <summary>
		/// Updates the tiles.
		/// </summary>
		IAsyncValue<Unit> UpdateTiles();

		/// <summary>
		/// Observes the tile pinned.
		/// </summary>
		IObservable<ITileInstance> ObserveTilePinned();

		/// <summary>
		/// Observes the tile unpinned.
		/// </summary>
		IObservable<ITileInstance> ObserveTileUnpinned();
	}
}
