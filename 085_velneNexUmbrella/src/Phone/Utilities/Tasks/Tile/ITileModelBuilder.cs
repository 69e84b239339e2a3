namespace velneNex.Umbrella.Phone.Utilities.Tasks.Tile
{
	/// <summary>
	/// Defines the update actions that should occur prior to committing changes
	/// 
	/// </summary>
	public enum TileBuildAction
	{
		/// <summary>
		/// Update the value found in <see cref="ITile" />
		/// 
		/// </summary>
		Update,

		/// <summary>
		/// Do nothing
		/// 
		/// </summary>
		Keep,

		/// <summary>
		/// Clears whatever was present
		/// 
		/// </summary>
		Clear
	}

	/// <summary>
	/// Represents the model that will be used to update the Tile
	/// 
	/// </summary>
	public interface ITileModelBuilder<T>
	{
		/// <summary>
		/// Gets the data source.
		/// </summary>
		IAsyncValue<T> GetDataSource();

		/// <summary>
		/// Builds the contents on the front of the tile.
		/// </summary>
		/// <param name="item"> The item. </param>
		IAsyncValue<TileBuildResult> BuildFront( T item );

		/// <summary>
		/// Builds the contents on the back of the tile.
		/// </summary>
		/// <param name="item"> The item. </param>
		IAsyncValue<TileBuildResult> BuildBack( T item );

		/// <summary>
		/// Gets the front title action.
		/// </summary>
		/// <value> The front title action. </value>
		string FrontTitle { get; }

		/// <summary>
		/// Gets the back title action.
		/// </summary>
		/// <value> The back title action. </value>
		string BackTitle { get; }

		/// <summary>
		/// Gets the back text action.
		/// </summary>
		/// <value> The back text action. </value>
		string BackText { get; }
	}
}
