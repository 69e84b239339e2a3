using System;
using System.Linq;
using Microsoft.Phone.Shell;
using Telnezo.Common.ServicesDefinition.Tile;

namespace Telnezo.Services.Tile
{
    /// <summary>The app's main tile: a movie's image and two lines on its back, and the count of new notifications.</summary>
    public class TileService : ITileService
    {
        private int count;

        public void UpdateTile(string image, string text01, string text02)
        {
            Update(new FlipTileData
            {
                BackBackgroundImage = string.IsNullOrEmpty(image) ? null : new Uri(image, UriKind.RelativeOrAbsolute),
                BackTitle = text01,
                BackContent = text02,
            });
        }

        public void UpdateCount(int activityCount)
        {
            count = activityCount;
            Update(new FlipTileData { Count = count });
        }

        public void UpdateCountPlusOne()
        {
            UpdateCount(count + 1);
        }

        public void ClearAll()
        {
            count = 0;
            Update(new FlipTileData { Count = 0, BackTitle = string.Empty, BackContent = string.Empty });
        }

        public void ClearCount()
        {
            UpdateCount(0);
        }

        private static void Update(ShellTileData data)
        {
            var tile = ShellTile.ActiveTiles.FirstOrDefault();
            if (tile != null)
            {
                tile.Update(data);
            }
        }
    }
}
