namespace velneNex.Umbrella.Phone.Utilities.Tasks.Tile.Service
{
	/// <summary>
	/// The actions that could be taken to repin tiles
	/// 
	/// </summary>
	public enum TileAction
	{
		/// <summary>
		/// None means the tile needs no repin action.
		/// </summary>
		None,
		Add,
		Remove,
		// None under the name that the tile visibility rule reads.
		Nothing = None
	}
}
