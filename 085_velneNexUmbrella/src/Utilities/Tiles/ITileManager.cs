/*
 * Defines the contract a platform tile manager fulfils (listing, removing and building tiles, plus
 * a hook for mapping tile URIs to instances) and two immutable data holders: TileInstance
 * identifies a pinned tile by URI, type and id, and TileDefinition pairs such an instance with the
 * property values already resolved for it.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using velneNex.Umbrella.Services.Contract.ApplicationState;

namespace velneNex.Umbrella.Utilities.Tiles
{
  public interface ITileManager
  {
    IAsyncValue<ITileInstance[]> GetTiles();
    IAsyncValue<System.Reactive.Unit> RemoveTile(ITileInstance def);
    IAsyncValue<System.Reactive.Unit> BuildTile(ITileDefinition def);
    /// <summary>
    /// Optional hook consulted when turning an existing tile's URI back into an instance.
    /// </summary>
    Func<Uri, ITileInstance> UpgradeUriMapper { get; set; }
  }

  class TileDefinition : ITileDefinition
  {
    public TileDefinition(ITileInstance instance, IDictionary<string, object> properties)
    {
      Properties = properties;
      Instance = instance;
    }

    public string TileType
    { get; private set; }
    public string TileId
    { get; private set; }
    public IDictionary<string, object> Properties
    {
      get;
      private set;
    }

    public ITileInstance Instance
    { get; private set; }
  }

  public class TileInstance : ITileInstance
  {
    public TileInstance(Uri tileUri, string tileType, string tileId)
    {
      TileUri = tileUri;
      TileType = tileType;
      TileId = tileId;
    }

    public Uri TileUri
    { get; private set; }

    public string TileType
    { get; private set; }

    public string TileId
    { get; private set; }
  }
}
