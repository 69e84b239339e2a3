/*
 * Manages tiles through the Windows Phone ShellTile API, deferring every operation onto the
 * default scheduler and returning an async value. Pinned tiles are identified by parsing each
 * active tile's navigation URI back into a type and id. Building a tile means finding a live tile
 * with matching type and id and updating its data. This class cannot create new tiles and leaves
 * that to a subclass overriding CreateTile.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Phone.Shell;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Phone.Utilities.Core.Tiles.Extensions;

namespace velneNex.Umbrella.Utilities.Tiles.Managers
{
  public class PhoneTileManager : ITileManager
  {
    public Func<Uri, ITileInstance> UpgradeUriMapper
    { get; set; }
    public IAsyncValue<System.Reactive.Unit> BuildTile(ITileDefinition def)
    {
      return AsyncValue.DeferredStart(() =>
        {
          InternalBuildTile(def);
        }, Schedulers.Default);
    }

    private void InternalBuildTile(ITileDefinition def)
    {
      // Tile.Layout is read through the indexer rather than FindProperty, so every definition must
      // carry it; its text selects which ShellTileData type is built.
      var layout = def.Properties["Tile.Layout"].ToString();
      ShellTileData data = null;
      switch (layout)
      {
        case "FlipLayout":
          data = BuildFlipLayout(def);
          break;
        case "CycleLayout":
          data = BuildCycleLayout(def);
          break;
        default:
          throw new NotSupportedException("Layout {0} is not supported".InvariantCultureFormat(layout));
      }
      // An already pinned tile is updated in place; only when none matches is creation attempted,
      // which throws here unless a subclass overrides CreateTile.
      var tile = FindTile(def.Instance);
      if (tile != null)
      {
        tile.Update(data);
        return;
      }
      var supportsWideTile = def.FindProperty<bool?>("Tile.SupportsWideTile") ?? true;
      CreateTile(def.Instance.TileUri, data, supportsWideTile);
    }

    ShellTileData BuildCycleLayout(ITileDefinition def)
    {
      var newData = new CycleTileData();
      newData.Title = def.FindProperty<string>("Tile.Title");
      newData.Count = def.FindProperty<int?>("Tile.Count");
      newData.CycleImages = def.FindProperty<Uri[]>("Tile.CycleImages");
      newData.SmallBackgroundImage = def.FindProperty<Uri>("Tile.SmallBackgroundImage");
      return newData;
    }

    ShellTileData BuildFlipLayout(ITileDefinition def)
    {
      var newData = new FlipTileData();
      newData.Title = def.FindProperty<string>("Tile.Title");
      newData.BackgroundImage = def.FindProperty<Uri>("Tile.BackgroundImage");
      newData.Count = def.FindProperty<int?>("Tile.Count");
      // Back and wide fields are filled only when their support flags are true or absent; setting
      // a flag to false leaves those fields unset on the new data.
      var supportsBackTile = def.FindProperty<bool?>("Tile.SupportsBackTile") ?? true;
      if (supportsBackTile)
      {
        newData.BackBackgroundImage = def.FindProperty<Uri>("Tile.BackBackgroundImage");
        newData.BackContent = def.FindProperty<string>("Tile.BackContent");
        newData.BackTitle = def.FindProperty<string>("Tile.BackTitle");
      }
      var supportsWideTile = def.FindProperty<bool?>("Tile.SupportsWideTile") ?? true;
      if (supportsWideTile)
      {
        newData.WideBackBackgroundImage = def.FindProperty<Uri>("Tile.WideBackBackgroundImage");
        newData.WideBackContent = def.FindProperty<string>("Tile.WideBackContent");
        newData.WideBackgroundImage = def.FindProperty<Uri>("Tile.WideBackgroundImage");
      }
      newData.SmallBackgroundImage = def.FindProperty<Uri>("Tile.SmallBackgroundImage");
      return newData;
    }

    protected virtual void CreateTile(Uri uri, ShellTileData data, bool supportsWide)
    {
      throw new InvalidOperationException("Creating a tile is not supported, use the ExtendedPhoneTileManager class instead");
    }

    private ITileInstance FindTileInstance(Uri navigationUri)
    {
      // The root URI "/" maps to an instance with empty type and id, bypassing both the mapper and
      // the pattern.
      if (navigationUri.OriginalString == "/")
      {
        return new TileInstance(navigationUri, "", "");
      }
      // The upgrade mapper, when set, is tried before the pattern; a null result falls through to
      // it.
      if (UpgradeUriMapper != null)
      {
        var upgraded = UpgradeUriMapper(navigationUri);
        if (upgraded != null)
        {
          return upgraded;
        }
      }
      var match = _uriFormat.Match(navigationUri.OriginalString);
      if (match.Success)
      {
        return new TileInstance(navigationUri, match.Groups["tileType"].Value, match.Groups["tileId"].Value);
      }
      return null;
    }

    /// <summary>
    /// Lazy match: the type is the text between a slash and the next slash, and the id is
    /// everything after it. For example, "/weather/london" gives type "weather" and id "london",
    /// while "/a/b/c" gives type "a" and id "b/c". A URI with a single slash such as "/weather"
    /// does not match.
    /// </summary>
    private static Regex _uriFormat = new Regex(@"/(?<tileType>.*?)/(?<tileId>.*)", RegexOptions.Compiled);

    private ShellTile FindTile(ITileInstance tileInstance)
    {
      // Returns the first active tile whose parsed type and id both equal the requested ones, or
      // null; tiles whose URI yields no instance are skipped.
      var tile = ShellTile.ActiveTiles.Select(t => new
        {
          Tile = t,
          Found = FindTileInstance(t.NavigationUri),
        })
        .Where(m => m.Found != null && m.Found.TileType == tileInstance.TileType && m.Found.TileId == tileInstance.TileId)
        .Select(m => m.Tile)
        .FirstOrDefault();
      return tile;
    }

    public IAsyncValue<ITileInstance[]> GetTiles()
    {
      // Active tiles whose URI yields no instance are dropped from the result.
      return AsyncValue.DeferredStart(() =>
        ShellTile.ActiveTiles
        .Select(t => FindTileInstance(t.NavigationUri))
        .Where(t => t != null)
        .ToArray(), Schedulers.Default);
    }

    public IAsyncValue<System.Reactive.Unit> RemoveTile(ITileInstance def)
    {
      return AsyncValue.DeferredStart(() =>
      {
        // Deletes the first active tile matching the instance's type and id.
        var tile = FindTile(def);
        tile.Delete();
      }, Schedulers.Default);
    }
  }
}
