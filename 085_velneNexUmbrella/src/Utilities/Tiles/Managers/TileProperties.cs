namespace velneNex.Umbrella.Utilities.Tiles.Managers
{
	/// <summary>
	///   Properties that are predefined to use the LiveTile settings
	/// </summary>
	public static class TileProperties
	{
		/// <summary>
		/// Key under which a tile type's layout name is stored.
		/// </summary>
		public const string LayoutName = "Tile.Layout";
	}
}
