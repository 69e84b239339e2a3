/*
 * Refreshes live tiles through updater factories registered per tile type. Each factory, given a
 * tile name, finds the tile, builds its model from the tile and its ModelContext, fetches the
 * model's data and redraws front and back on the dispatcher. PinTile creates or shows one tile,
 * stamps its type and parameter and may run its updater at once. UpdateLiveTiles runs the updaters
 * of all stored tiles in turn. In both, changes are committed after each update and flushed when
 * the sequence ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using velneNex.Umbrella;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using System.Reactive.Threading.Tasks;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.Tile.Service
{
    public class LiveTileUpdaterService<TTileType> : ILiveTileUpdaterService<TTileType>
    {
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Maps a tile type to a factory that takes a tile name, null meaning the main tile, and
        /// returns a deferred sequence that updates that tile once.
        /// </summary>
        private Dictionary<TTileType, Func<string, IObservable<Unit>>> _registeredModels = new Dictionary<TTileType, Func<string, IObservable<Unit>>>();

        #region .ctor

        public LiveTileUpdaterService(ITileService tileService, ISchedulers schedulers)
        {
            TileService = tileService;
            Schedulers = schedulers;
        }

        #endregion .ctor

        public ITileService TileService { get; private set; }
        public ISchedulers Schedulers { get; set; }
        public IAsyncValue<Unit> PinTile<TParam>(TTileType tileType, string name, Uri uri,
            CreationMode mode, Action<ITile> onCreation, TParam modelParam) where TParam : class
        {
            // Create/Update Tile
            var tile = TileService.GetOrCreate(name, uri, onCreation);

            // Update Model
            tile.Show();
            // Stored as the enum member name so that UpdateLiveTiles can parse it back into
            // TTileType with Enum.Parse.
            tile.Type = tileType.ToString();
            // The registered updater casts this to its TModelParam, so a parameter of another type
            // throws when the update runs.
            tile.ModelContext = modelParam;

            // Launch Updates
            var updater = mode == CreationMode.UpdateOnCreation
                ? _registeredModels.GetValueOrDefault(tileType)
                    .SelectOrDefault(builder => builder.Invoke(tile.Name))
                : Observable.Return(Unit.Default);

            // The first lambda given to FinallyWithNoError logs any error and the second flushes
            // once at the end. Without UpdateOnCreation, the single Unit still causes one commit.
            return updater
                    .Do(_ => TileService.Maybe(svc => svc.CommitChanges()))
                    .FinallyWithNoError(e => _log.ErrorFormat(e),
                                        () => TileService.Maybe(_ => _.Flush()))
                    .AsAsyncValue();
        }

        public void RegisterTileModel<TItem, TModelParam>(TTileType tile, Func<ITile, TModelParam, ITileModelBuilder<TItem>> modelBuilder)
        {
            // Add throws if the type is already registered. GetTile waits until subscription, and
            // a missing or hidden tile yields nothing. The model is built in Do before
            // GetDataSource reads it.
            _registeredModels.Add(tile, name =>
            {
// HACK: Use closure so we can access the model directly.
ITileModelBuilder<TItem> model = null;

                // Grab Tile
                return Observable.Defer(() => Observable.Return(GetTile(name)))
                      .Where(t => t != null && t.IsVisible)
                      .Do(t => model = modelBuilder(t, (TModelParam)t.ModelContext)) 
                      .AsAsyncValue()
                      .SelectValue(_ => model.GetDataSource())
                      .ObserveOn(Schedulers.Dispatcher).AsAsyncValue()
                      .SelectValue(value => UpdateTile(GetTile(name), value, model))
                      .Select(_ => Unit.Default);
            });
        }

        private ITile GetTile(string name)
        {
            if (name == null)
                return TileService.GetMainTile();

            return TileService.Get(name);
        }

        public IObservable<Unit> UpdateLiveTiles()
        {
            // Type is parsed ignoring case, so a null or unknown Type makes Enum.Parse throw.
            // Unregistered types are dropped and the rest are chained with Concat so they run one
            // at a time; with none left, the result is empty.
            var updatersToRun = TileService.Tiles.Select(tile => new
                {
                    tile,
                    tileType = (TTileType)Enum.Parse(typeof(TTileType), tile.Type, true)
                })
                .Select(_ => new
                {
                    _.tileType,
                    TileUpdater = _registeredModels.GetValueOrDefault(_.tileType)
                        .SelectOrDefault(builder => builder.Invoke(_.tile.Name))
                })
                .Where(_ => _.TileUpdater != null)
                .OrderBy(_ => new Guid())
                .Select(_ => _.TileUpdater)
                .Aggregate(Observable.Empty<Unit>(), (acc,n) => acc.Concat(n));

            // Flush runs once after the whole chain, and results arrive on the dispatcher.
            return updatersToRun.Do(_ => TileService.Maybe(svc => svc.CommitChanges()), _ => { })
                                .FinallyWithNoError(() => TileService.Maybe(svc => svc.Flush()))
                                .ObserveOn(Schedulers.Dispatcher);
        }

        private IAsyncValue<Unit> UpdateTile<T>(ITile tile, T item, ITileModelBuilder<T> modelBuilder)
        {
var doFrontUpdate = modelBuilder.BuildFront(item)
                .ObserveOn(Schedulers.Dispatcher)
                .Do(result =>
                    {
                        InnerUpdate(tile, modelBuilder, result,
                            tile.Name + "_front",
                            t => tile.FrontBackground = t);
                    })
                .SelectValueUnit();

var doBackUpdate = modelBuilder.BuildBack(item)
                .ObserveOn(Schedulers.Dispatcher)
                .Do(result =>
                    {
                        InnerUpdate(tile, modelBuilder, result,
                            tile.Name + "_back",
                            t => tile.BackBackground = t);
                    })
                .SelectValueUnit();

// Concat builds the back only after the front completes, and ToArray waits for both so that one
// Unit marks the tile done.
return Observable.Concat(doFrontUpdate, doBackUpdate)
                 .ToArray()
                 .SelectValueUnit();
        }

        private void InnerUpdate<T>(ITile tile, ITileModelBuilder<T> modelBuilder, TileBuildResult result, string tileFileName, Action<string> bgSetter)
        {
            // Update renders the view and points the background at the image, Clear deletes the
            // image and blanks the background, and Keep does neither; the titles and back text
            // below are rewritten either way.
            switch (result.Action)
            {
                case TileBuildAction.Update:
                    // A tile named "Main Tile" writes /Shared/ShellContent/MainTilefront.jpg,
                    // because the renderer strips the non-alphanumerics from "Main Tile_front".
                    var newImg = OffscreenRenderer.GenerateTile(result.View, tileFileName);
                    _log.InfoFormat("Writing {0} for tile {1}", newImg, tile.Name);

                    // Update the Tile
                    bgSetter(newImg);
                    break;

                case TileBuildAction.Clear:
                    _log.InfoFormat("Deleting {0} for tile {1}", tileFileName, tile.Name);
                    OffscreenRenderer.DeleteTile(tileFileName);
                    bgSetter(string.Empty);
                    break;

                case TileBuildAction.Keep:
                    break;

                default:
                    throw new ArgumentOutOfRangeException("result", "Invalid tile build action : " + result.Action);
            }


            // Update the Tile Content
            tile.FrontTitle = modelBuilder.FrontTitle ?? string.Empty;
            tile.BackContent = modelBuilder.BackText ?? string.Empty;
            tile.BackTitle = modelBuilder.BackTitle ?? string.Empty;
        }
    }
}
