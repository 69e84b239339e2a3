using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using velneNex.Umbrella;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Phone.Utilities.Tasks.Tile.Service;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.Tile
{
   public static class TileServiceExtensions
   {
		public static ITile Get(this ITileService service, string tileName)
		{
			// Returns null when no tile has this name; the matching includes tiles still pending
			// insert.
			return service.Tiles.FirstOrDefault(tile => tile.Name == tileName);
		}

        /// <summary>
        /// Provides a convenient way to retrieve the main tile.
        /// </summary>
		public static ITile GetMainTile(this ITileService service, Action<ITile> onCreation = null)
		{
            // The main tile navigates to the app root.
            return service.GetOrCreate(TileServiceCore.MainTileName,
                new Uri("/", UriKind.RelativeOrAbsolute),
                onCreation);
		}

		/// <summary>
		/// Removes every Tile but the MainTile named "defaultTile"
		/// </summary>
		public static void RemoveAll(this ITileService service)
   		{
            // ToArray takes a copy first, because Remove changes the set that Tiles reads from.
            service.Tiles.Where(t => t.Name != TileServiceCore.MainTileName)
                .ToArray().ForEach(service.Remove);
		}

        /// <summary>
        /// Returns an observable that can be used to enable/disable a pin button.
        /// </summary>
        /// <param name="tileName">Pass "defaultTile" to monitor the app tile</param>
        /// <param name="delay">Monitoring of the app tile need a delay, in order to catch the Pin event launched by the user</param>
        public static ISubject<bool> GetCanPin(this ITileService service, string tileName,
            IScheduler scheduler, TimeSpan? delay = null)
        {
            // With no delay given, the check runs after 3 seconds.
            var delayValue = delay ?? TimeSpan.FromSeconds(3);
            var canExecute = new Subject<bool>();

            // Emits one value only: true when no tile exists or the tile is not pinned.
            scheduler.Schedule(delayValue, () => canExecute.OnNext(
                service.Get(tileName)
                .SelectOrDefault(t => !t.IsVisible, true)));

            return canExecute;
        }
    }
}
