/*
 * Gathers named asynchronous property factories for one tile type and id, then packages them with
 * a tile instance into an AsyncTileDefinition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Utilities.Tiles
{
  class TileTypeBuilder : ITileTypeBuilder
  {
    private Dictionary<string, Func<IAsyncValue<object>>> _properties = new Dictionary<string, Func<IAsyncValue<object>>>();

    public TileTypeBuilder(ITileServiceBuilder parent, string tileType, string tileId)
    {
      Parent = parent;
      TileType = tileType;
      TileId = tileId;
    }

    internal AsyncTileDefinition Build()
    {
      // The URI has the form "/type/id", for example "/weather/london", which the default pattern
      // in PhoneTileManager parses back to the same type and id.
      return new AsyncTileDefinition(new TileInstance(new Uri("/{0}/{1}".InvariantCultureFormat(TileType, TileId), UriKind.RelativeOrAbsolute)
        , TileType, TileId),
        _properties.ToArray());
    }

    public string TileType
    { get; private set; }

    public void AddProperty(string name, Func<IAsyncValue<object>> value)
    {
      // The indexer lets a later call with the same name replace the earlier factory.
      _properties[name] = value;
    }

    public string TileId
    { get; private set; }

    public ITileServiceBuilder Parent
    {
      get;
      set;
    }
  }
}
