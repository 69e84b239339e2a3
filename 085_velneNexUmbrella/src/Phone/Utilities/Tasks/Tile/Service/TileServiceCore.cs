using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Phone.Shell;
using System.Xml.Serialization;
using velneNex.Umbrella.Extensions;
using System.Windows;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.Tile.Service
{
	/// <summary>
	/// Implements core ITileService functionality, except for <see cref="CreateTile"/> 
	/// </summary>
	/// <remarks>
	/// Override CreateTile to support adding tiles,
	/// or create a TileServiceCore in a Background Task.
	/// </remarks>
	public class TileServiceCore : ITileService, IDisposable
	{
		public const string MainTileName = "defaultTile";
		public const int TileDatabaseVersion = 1;
		private readonly object _lock = new Object();

		/// <summary>
		/// Only has components when this session has removed a tile previously.
		/// </summary>
		/// <remarks>
		/// This is essentially for our own queries which take into account things done outside of the database.
		/// </remarks>
		private IList<Service.Tile> removedTiles = new List<Service.Tile>();

		private Service.TileDataContext dataContext;
		private TileDataContext DataContext
		{
			get
			{
                // The database context is built and initialized at the first access, so a service
                // that is never queried never opens the database.
                return Lazy.Get(ref dataContext, () =>
                    {
                        var dc = new TileDataContext();
                        dc.Initialize(TileDatabaseVersion);
                        return dc;
                    });
			}
		} 
 
		/// <summary>
		/// Creates a tile that is scheduled to be added on CommitChanges
		/// </summary>
		public ITile Create(string tileName, Uri navigationUri)
		{
			var tile = new Tile(tileName, navigationUri);

			lock (_lock)
			{
				DataContext.Tiles.InsertOnSubmit(tile);
			}

			return tile;
		}

		/// <summary>
		/// Gets or creates a tile that is scheduled to be added on CommitChanges
		/// </summary>
        public ITile GetOrCreate(string tileName, Uri navigationUri, Action<ITile> onCreation = null)
		{
			bool created = false;
			ITile tile;
			lock (_lock)
			{
				// Tiles includes pending inserts, so a tile created earlier in this session but
				// not yet flushed is found instead of being created twice.
				tile = Tiles.FirstOrDefault(t => t.Name == tileName);
				if (tile == null)
				{
					tile = Create(tileName, navigationUri);
					created = true;
				}
			}

			// The callback runs outside the lock, so it can call back into this service without
			// holding the lock.
			if (created && onCreation != null)
			{
				onCreation(tile);
			}

			return tile;
		}

		public void Remove(ITile tile)
		{
			// The tile is hidden before it is looked up, so its hidden state is already set when
			// the record is taken out.
			tile.Hide();

			lock (_lock)
			{
				// A tile that was created but not yet submitted is only in the change set's
				// inserts, so both places are searched.
				var dbTile = 
					DataContext.Tiles.FirstOrDefault(t => t.Name == tile.Name)
					??
					DataContext.GetChangeSet().Inserts.OfType<Tile>().FirstOrDefault(t => t.Name == tile.Name);

				if (dbTile == null)
				{
					throw new ArgumentOutOfRangeException("tile", String.Format("Tile {0} was not found in database (and inserts).", tile.Name));
				}

				DataContext.Tiles.DeleteOnSubmit(dbTile);
				// Deleted rows are no longer returned by the database query, so they are kept here
				// for Flush to remove their shell tiles.
				removedTiles.Add(dbTile);
			}
		}

		public IEnumerable<ITile> Tiles
		{
			get 
			{
				Tile[] allTiles;
				lock (_lock) 
				{ 
					allTiles = DataContext.Tiles.ToArray().Where(t => !removedTiles.Contains(t)).ToArray(); 
				}

				// Each stored tile's IsVisible is refreshed from the shell's active tiles, which
				// the user can unpin outside the app.
				ITile[] currentTiles = allTiles
					.Do(UpdateTileVisibility)
					.Cast<ITile>()
					.ToArray();

				return currentTiles.Concat(DataContext.GetChangeSet().Inserts.OfType<ITile>());
			}
		}

		public void CommitChanges()
		{
			// Nothing is written here; Dispose flushes only when this flag is set.
			isCommited = true;
		}

		public void Flush()
		{
			lock (_lock) 
			{  
				// Records are written first; shell tiles are then created, updated or deleted to
				// match them.
				DataContext.SubmitChanges(); 
				
				removedTiles
					.Select(UpdateShellTile)
					.ToArray(); 
				removedTiles.Clear();

				// When any tile fails to reach its wanted state, UpdateShellTile has changed its
				// IsVisible, so the database is written a second time.
				if (!DataContext.Tiles
					.Select(UpdateShellTile)
					.ToArray()
					.All(applyWithNoChanged => applyWithNoChanged))
				{
					DataContext.SubmitChanges(); 
				}
			}
		}

		// true, if changes to the database are hanging
		private bool isCommited;
		public void Dispose()
		{
			if (isCommited)
			{
				Flush();
			}
		}

		private void UpdateTileVisibility(Tile tile)
		{
			// Shell tiles and records are matched by navigation URL, not by name.
			var shellTile = ShellTile.ActiveTiles.FirstOrDefault(t => t.NavigationUri.OriginalString == tile.NavigationUrl);

			tile.IsVisible = shellTile != null;
		}

		/// <summary>
		/// Either show or hide a tile
		/// </summary>
		/// <returns>indicates whether wanted state was actually achieved.</returns>
		private bool UpdateShellTile(Tile tile)
		{
			var shellTile = ShellTile.ActiveTiles.FirstOrDefault(t => t.NavigationUri.OriginalString == tile.NavigationUrl);

			if (shellTile == null)
			{
				if (ShouldBeVisible(tile))
				{
					try
					{ 
					CreateTile(tile);
					}
					catch (Exception)
					{
						// The record is marked not visible so the database matches the shell.
						tile.IsVisible = false;
						// Maybe too many secondary tiles
						return false;
					}
				}
			}
			// tile exists in ActiveTiles already
			else if (ShouldBeVisible(tile))
			{
				shellTile.Update((StandardTileData)tile);
			}
			else
			{	// do not hide the App's main tile
				// The main app tile cannot be deleted, so a request to hide it is turned back to
				// visible and counted as not achieved.
				if (tile.Name == MainTileName)
				{
					tile.IsVisible = true;
					return false;
				}
				// remove the tile from UI
				shellTile.Delete();
			}

			return true;
		}
	
		private bool ShouldBeVisible(Tile tile)
		{
			// None keeps the current visibility; any other action hides the tile.
			return tile.ShowAction == TileAction.Add 
				|| (tile.ShowAction == TileAction.None && tile.IsVisible);
		}

		/// <summary>
		/// Creates the shell tile. Not supported by default; derived services may override it.
		/// </summary>
		protected virtual void CreateTile(Tile tile)
		{
			throw new NotSupportedException("Adding a tile is not supported with this instance. Please use TileService instead. (Beware of background agent references)");
		}
	}
}
