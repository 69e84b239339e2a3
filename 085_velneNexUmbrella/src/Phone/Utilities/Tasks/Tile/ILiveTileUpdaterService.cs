using System;
using System.Linq.Expressions;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.Tile
{
	/// <summary>
	/// Defines what to do once a Tile has been created
	/// 
	/// </summary>
	public enum CreationMode
	{
		/// <summary>
		/// Do nothing, tile is built NavigationUri will need to handle data
		/// 
		/// </summary>
		NoGeneration,

		/// <summary>
		/// Call to update the tile once it is created
		/// 
		/// </summary>
		UpdateOnCreation
	}

	/// <summary>
	/// Managing the Live Tiles
	/// 
	/// </summary>
	public interface ILiveTileUpdaterService<TTileType>
	{
		/// <summary>
		/// Update all the live tiles that are active on the phone
		/// 
		/// </summary>
		IObservable<System.Reactive.Unit> UpdateLiveTiles();

		/// <summary>
		/// onCreation and modelParam go with the pin, and mode decides whether the tile is updated
		/// once it is created.
		/// </summary>
		IAsyncValue<System.Reactive.Unit> PinTile<TParam>( TTileType tileType, string tileName, Uri uri, CreationMode mode, Action<ITile> onCreation, TParam modelParam )
			where TParam : class;

		/// <summary>
		/// Registers the tile model. This will be used to update all the tiles when <see cref="UpdateLiveTiles" /> is called;
		/// 
		/// </summary>
		void RegisterTileModel<T, TModelParam>( TTileType tile, Func<ITile, TModelParam, ITileModelBuilder<T>> modelBuilder );
	}
}
