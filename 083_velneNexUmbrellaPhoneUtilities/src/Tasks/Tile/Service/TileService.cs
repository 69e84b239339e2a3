/*
 * Pins a tile by calling ShellTile.Create with the tile's NavigationUrl, accepted as either
 * relative or absolute.
 */
using System;
using Microsoft.Phone.Shell;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.Tile.Service
{
 public class TileService : TileServiceCore
 {
	 protected override void CreateTile(Tile tile)
	 {
		 ShellTile.Create(new Uri(tile.NavigationUrl, UriKind.RelativeOrAbsolute), tile);
	 }
 }
}
