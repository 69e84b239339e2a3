/*
 * Shorter overloads for the live tile service. They supply object as the second type argument,
 * pass null as PinTile's last argument, and wrap model builders in lambdas that ignore their
 * second parameter.
 */
using System;
using System.Reactive;


namespace velneNex.Umbrella.Phone.Utilities.Tasks.Tile
{
	public static class LiveTileUpdaterServiceExtensions
	{
		public static IAsyncValue<Unit> PinTile<TTileType>(this ILiveTileUpdaterService<TTileType> service, TTileType tileType, string tileName, Uri uri, CreationMode mode = CreationMode.UpdateOnCreation, Action<ITile> onCreation = null)
		{
		    return service.PinTile<object>(tileType, tileName, uri, mode, onCreation, null);
		}

		public static void RegisterTileModel<TTileType, TItem>(this ILiveTileUpdaterService<TTileType> service, TTileType tile, Func<ITileModelBuilder<TItem>> modelBuilder)
		{
			// This builder ignores both lambda arguments; the overload below passes the tile
			// through.
			service.RegisterTileModel<TItem, object>(tile, (t, o) => modelBuilder());
		}

		public static void RegisterTileModel<TTileType, TItem>(this ILiveTileUpdaterService<TTileType> service, TTileType tile, Func<ITile, ITileModelBuilder<TItem>> modelBuilder)
		{
			service.RegisterTileModel<TItem, object>(tile, (t, o) => modelBuilder(t));
		}
	}
}
