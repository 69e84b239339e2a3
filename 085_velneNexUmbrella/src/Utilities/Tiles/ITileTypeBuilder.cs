using System;

namespace velneNex.Umbrella.Utilities.Tiles
{
	/// <summary>
	///   An individual tile type that could be created
	/// </summary>
	public interface ITileTypeBuilder
	{
		/// <summary>
		///   Gets the Tile Builder
		/// </summary>
		ITileServiceBuilder Parent { get; }

		/// <summary>
		///   Gets the tile id used for all tiles created for this type.
		/// </summary>
		string TileId { get; }
		/// <summary>
		///   Gets the tile type, which is the key into the <see cref="ITileServiceBuilder" />  dictionary for registered types.
		/// </summary>
		string TileType { get; }


		/// <summary>
		///   Add the property to to be registered and populated upon tile creation.
		/// </summary>
		/// <param name="name"> Name of the property. </param>
		/// <param name="value"> The property value. </param>
		void AddProperty( string name, Func<IAsyncValue<object>> value );
	}
}
