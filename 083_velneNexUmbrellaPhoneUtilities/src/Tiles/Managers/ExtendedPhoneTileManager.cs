/*
 * Overrides tile creation to call the ShellTile.Create overload that takes the supportsWide flag,
 * passing the flag through unchanged.
 */
using System;
using Microsoft.Phone.Shell;
using velneNex.Umbrella.Utilities.Tiles.Managers;

namespace velneNex.Umbrella.Phone.Utilities.Tiles.Managers
{
	public class ExtendedPhoneTileManager : PhoneTileManager
	{
		protected override void CreateTile(Uri uri, ShellTileData data, bool supportsWide)
		{
			ShellTile.Create(uri, data, supportsWide);
		}
	}
}
