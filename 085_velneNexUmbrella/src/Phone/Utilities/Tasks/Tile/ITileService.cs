using System;
using System.Collections.Generic;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.Tile
{
	/// <summary>
	/// Allow management of tile objects
	/// 
	/// </summary>
	public interface ITileService : IDisposable
	{
		/// <summary>
		/// Gets or creates a named <see cref="ITile" />
		/// 
		/// </summary>
		/// <param name="tileName"> Name of the tile </param>
		/// <param name="navigationUri"> The navigation URI. </param>
		/// <param name="onCreation"> Activated after the tile is created </param>
		ITile GetOrCreate( string tileName, Uri navigationUri, Action<ITile> onCreation = null );

		/// <summary>
		/// Removes the specified tile.
		/// </summary>
		/// <param name="tile"> The tile. </param>
		void Remove( ITile tile );

		/// <summary>
		/// Gets the collection of tiles.
		/// </summary>
		/// <value> The tiles. </value>
		IEnumerable<ITile> Tiles { get; }

		/// <summary>
		/// Commits the changes to the underlying context. This may invalidate
		/// the references for an underlying underlying implementation of the tile.
		/// </summary>
		void CommitChanges();

		/// <summary>
		/// Flushes and reloads the internal collection.
		/// </summary>
		void Flush();
	}
}
