/*
 * Collects tile-type registrations and scheduler settings while TileService.Build runs, and
 * forwards the URI mapper straight to the tile manager.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Phone.Utilities.Core.Tiles;

namespace velneNex.Umbrella.Utilities.Tiles
{
  internal class TileServiceBuilder : ITileServiceBuilder
  {
    private ITileManager _tileManager;
    private IDictionary<string, Action<ITileTypeBuilder>> _tileRegistrations = new Dictionary<string, Action<ITileTypeBuilder>>();

    public TileServiceBuilder(ITileManager tileManager, IScheduler backgroundScheduler, IScheduler dispatcherScheduler)
    {
      _tileManager = tileManager;
      BackgroundScheduler = backgroundScheduler;
      Dispatcher = dispatcherScheduler;
    }

    public void RegisterTileType(string tileType, Action<ITileTypeBuilder> tileBuilder)
    {
      // Dictionary.Add throws ArgumentException when a tile type is registered twice.
      _tileRegistrations.Add(tileType, tileBuilder);
    }

    public IEnumerable<KeyValuePair<string, Action<ITileTypeBuilder>>> Registrations
    {
      get
      {
        // Exposes the live dictionary, so lookups see every registration made so far.
        return _tileRegistrations;
      }
    }

    public IScheduler BackgroundScheduler
    {
      get;
      set;
    }

    public IScheduler Dispatcher
    {
      get;
      set;
    }

    public ITileImageDownloader ImageDownloader
    {
      get;
      set;
    }

    public Func<Uri, ITileInstance> UpgradeUriMapper
    {
      // No local copy is kept: reading or setting this changes how the shared tile manager parses
      // existing tile URIs.
      get { return _tileManager.UpgradeUriMapper; }
      set { _tileManager.UpgradeUriMapper = value; }
    }
  }
}
