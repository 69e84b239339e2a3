/*
 * Coordinates tile pinning, unpinning and refreshing on top of an ITileManager. Build must run
 * once first, because it records which tile types exist and how each type's properties are
 * produced. Pinning or updating reads those registrations to create a definition, resolves its
 * asynchronous property values into a concrete definition, then hands that to the manager. Pins
 * and unpins performed through this service are published on two subjects, which
 * ObserveTileVisibility combines with application activation to re-check whether a tile is pinned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Phone.Utilities.Core.Tiles;
using velneNex.Umbrella.Services.Contract.ApplicationState;

namespace velneNex.Umbrella.Utilities.Tiles
{
  public class TileService : ITileService
  {

    private ITileServiceBuilder _tileServiceBuilder;
    private ITileManager _tileManager;
    private IScheduler _backgroundScheduler;
    private IScheduler _dispatcherScheduler;

    private Subject<ITileInstance> _tilePinned = new Subject<ITileInstance>();
    private Subject<ITileInstance> _tileUnpinned = new Subject<ITileInstance>();
    private IApplicationStateService _stateService;

    public TileService(ITileManager tileGenerator, IScheduler background, IScheduler dispatcher, IApplicationStateService stateService = null)
    {
      _tileManager = tileGenerator;
      _backgroundScheduler = background;
      _dispatcherScheduler = dispatcher;
      _stateService = stateService;
    }

    public void Build(Action<ITileServiceBuilder> builder)
    {
      // A second call throws, so registrations are fixed once built.
      if (_tileServiceBuilder != null)
      {
        throw new InvalidOperationException("Service has already been built");
      }
      _tileServiceBuilder = new TileServiceBuilder(_tileManager, _backgroundScheduler, _dispatcherScheduler);
      builder(_tileServiceBuilder);
    }

    public IObservable<string> UnpinTile(string tileType, string tileId = null)
    {
      // A null tileId removes every pinned tile of the given type; each removed tile is announced
      // on the unpin subject before its id is emitted.
      return _tileManager.GetTiles()
        .SelectMany(tiles => tiles
          .Where(t => t.TileType == tileType)
          .ToObservable(Schedulers.Default)
          .Where(tile => tile != null && (tileId == null || tile.TileId == tileId))
          .SelectMany(tile => _tileManager.RemoveTile(tile)
            .Select(_ => tile))
          .Do(tile => _tileUnpinned.OnNext(tile))
            .Select(tile => tile.TileId)
        );
    }

    public IAsyncValue<Unit> UpdateTiles()
    {
      // Only pinned tiles whose type is registered are rebuilt. Their property sets are resolved
      // one definition at a time via Concat, with a forced collection after each, and the whole
      // value completes once every tile has been built.
      return BuildDefinitions()
        .SelectMany(defs => defs.Select(def => BuildProperties(def))
          .Do(_ => Cleanup())
          .Concat()
        )
        .SelectMany(def => _tileManager.BuildTile(def))
        .Do(_ => Cleanup())
        .ToArray()
          .SelectValueUnit();
    }

    public IAsyncValue<Unit> PinTile(string tileType, string tileId)
    {
      // The tile type must have been declared during Build, since its registration is invoked
      // directly; subscribers of ObserveTilePinned hear about the tile only after the manager has
      // built it.
      return AsyncValue.DeferredStart(() => GetDefinition(tileType, tileId), Schedulers.Default)
        .SelectValue(def => BuildProperties(def))
        .SelectValue(def => _tileManager.BuildTile(def)
          .Select(_ => def))
        .Do(def => _tilePinned.OnNext(def.Instance))
          .SelectValueUnit();
    }

    private AsyncTileDefinition GetDefinition(string tileType, string tileId)
    {
      var registration = _tileServiceBuilder.Registrations
        .FirstOrDefault(r => r.Key == tileType);
      var builder = new TileTypeBuilder(_tileServiceBuilder, tileType, tileId);
      registration.Value(builder);
      var tileDefinition = builder.Build();
      return tileDefinition;
    }

    private IAsyncValue<ITileDefinition> BuildProperties(AsyncTileDefinition tileDefinition)
    {
      // All property factories of one definition run concurrently through Merge, and their results
      // are gathered into a single dictionary keyed by property name.
      return tileDefinition.Properties
        .Select(v => v.Value().Select(result => new KeyValuePair<string, object>(v.Key, result)))
        .Merge()
        .Do(_ => Cleanup())
        .ToArray()
          .Select(r => (ITileDefinition)new TileDefinition(tileDefinition.Instance, r.ToDictionary(p => p.Key, p => p.Value)))
            .AsAsyncValue();
    }

    /// <summary>
    /// Force a Garbage Collection after each tile is built. This is VERY important when background tile images are heavily used,
    /// as they keep a lock on the images, therefore not allowing to be replaced.
    /// </summary>
    private void Cleanup()
    {
      GC.Collect();
      GC.WaitForPendingFinalizers();
    }

    /// <summary>
    /// Build the definition objects.
    /// </summary>
    private IAsyncValue<AsyncTileDefinition[]> BuildDefinitions()
    {
      // Pinned tiles with no matching registration get a default pair whose Value is null and are
      // filtered out, for example a tile with an empty type unless "" was registered.
      return _tileManager.GetTiles()
        .SelectMany(tiles => tiles
          .Select(t => new
          {
            Registration = _tileServiceBuilder.Registrations.FirstOrDefault(r => t.TileType == r.Key),
            t.TileId,
          })
          .Where(r => r.Registration.Value != null)
          .Select(r =>
          {
            var builder = new TileTypeBuilder(_tileServiceBuilder, r.Registration.Key, r.TileId);
            r.Registration.Value(builder);
            var tileDefinition = builder.Build();
            return tileDefinition;
          })
        )
        .ToArray()
          .AsAsyncValue();
    }

    public IObservable<bool> ObserveTileVisibility(string tileType, string tileId)
    {
      // isPinned queries the manager afresh on every subscription, so each trigger below re-reads
      // the active tiles instead of reusing an earlier answer.
      IObservable<bool> isPinned = (_tileManager.GetTiles()
        .SelectValue(tiles => AsyncValue.Return(tiles.Any(i => i.TileId == tileId && i.TileType == tileType),
          _backgroundScheduler)));
      // The check reruns after each pin or unpin done through this service and on each application
      // activation, after one initial check; tiles changed outside this service are noticed only
      // on activation.
      var observable = (_tilePinned
        .Merge<ITileInstance>(_tileUnpinned, Schedulers.Default)
        .SelectUnit()
        .Merge(_stateService.SelectOrDefault(s => s.Activated, Observable.Never<Unit>())))
        .SelectMany(_ => isPinned)
        .StartWith(isPinned.AsAsyncValue());
      return observable;
    }

    public IAsyncValue<ITileInstance[]> GetPinnedTiles()
    {
      return _tileManager.GetTiles();
    }

    public IObservable<ITileInstance> ObserveTilePinned()
    {
      return _tilePinned;
    }

    public IObservable<ITileInstance> ObserveTileUnpinned()
    {
      return _tileUnpinned;
    }
  }
}
