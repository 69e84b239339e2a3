/*
 * Opens the local tiles database file in isolated storage and exposes its Tile rows through Tiles.
 */
using System.Data.Linq;

namespace  velneNex.Umbrella.Phone.Utilities.Tasks.Tile.Service
{
    public class TileDataContext : DataContext
    {
        public Table<Tile> Tiles;

        public TileDataContext() :
            base("isostore:/tiles.sdf")
        { }
    }
}
