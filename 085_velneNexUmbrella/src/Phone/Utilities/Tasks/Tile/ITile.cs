namespace velneNex.Umbrella.Phone.Utilities.Tasks.Tile
{
	/// <summary>
	/// Represents a Live Tile
	/// 
	/// </summary>
	public interface ITile
	{
		/// <summary>
		/// The name is read-only; the other tile fields can be set.
		/// </summary>
		string Name { get; }
		string NavigationUrl { get; }

		/// <summary>
		/// Gets or sets the type. This is set by the ILiveTileUpdaterService as the pin time.
		/// It is used to help target back to the model context that was used to create the Tile.
		/// 
		/// </summary>
		/// <value> The type of the tile. </value>
		string Type { get; set; }

		void Show();
		void Hide();
		bool IsVisible { get; }

		/// <summary>
		/// The front of the tile has a title, an optional count and a background.
		/// </summary>
		string FrontTitle { get; set; }
		int? FrontCount { get; set; }
		string FrontBackground { get; set; }

		string BackTitle { get; set; }
		string BackContent { get; set; }
		string BackBackground { get; set; }

		/// <summary>
		/// Gets or sets the model context that was associated to the tile.
		/// 
		/// </summary>
		/// <value> The model context. </value>
		object ModelContext { get; set; }
	}
}
