/*
 * Reports whether a tile may be pinned as the negation of its visibility, emitting false first so
 * pinning stays disabled until the first check completes.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using velneNex.Umbrella.Concurrency;

namespace velneNex.Umbrella.Utilities.Tiles
{
  public static class TileServiceExtensions
  {
    public static IObservable<bool> ObserveCanPin(this ITileService tileService, string tileType, string tileId)
    {
      var observable = tileService.ObserveTileVisibility(tileType, tileId).Select(isPinned => !isPinned)
        .StartWith(Schedulers.Default, false);
      return observable;
    }
  }
}
