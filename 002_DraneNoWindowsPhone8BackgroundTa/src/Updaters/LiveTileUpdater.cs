using System;
using System.Linq;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.BackgroundTask.MinimalApi;
using DraneNo.WindowsPhone8.BackgroundTask.Updaters;
using Microsoft.Phone.Shell;
using Raldavan.Common.IO;

namespace DraneNo.WindowsPhone8.Updaters
{
    /// <summary>
    /// Draws the featured item or the latest notification on the app's main tile. The featured
    /// tile's images are kept in Shared/ShellContent as MainTile_small/square/wide_{entity}.png.
    /// </summary>
    public static class LiveTileUpdater
    {
        /// <summary>
        /// Whether the app's main tile is on the start screen.
        /// </summary>
        public static bool IsLiveTileSet()
        {
            return ShellTile.ActiveTiles.Any(t => t.NavigationUri.OriginalString == "/");
        }

        public static async Task UpdateMainTile(FeaturedTileData featured)
        {
            if (featured == null)
                return;
            ShellTile.ActiveTiles.First().Update(new FlipTileData
            {
                SmallBackgroundImage = await SaveImage(featured.SmallUri, "MainTile_small_" + featured.EntityId),
                BackgroundImage = await SaveImage(featured.SquareUri, "MainTile_square_" + featured.EntityId),
                WideBackgroundImage = await SaveImage(featured.WideUri, "MainTile_wide_" + featured.EntityId),
                Count = 0,
                BackContent = string.Empty,
            });
        }

        public static Task UpdateMainTile(NotificationTileData notification)
        {
            ShellTile.ActiveTiles.First().Update(new FlipTileData
            {
                Count = notification.NotificationNum,
                BackTitle = notification.TimeAgo,
                BackContent = notification.SmallMessage,
                WideBackContent = notification.BigMessage,
            });
            return Task.FromResult(0);
        }

        /// <summary>
        /// Downloads the image to Shared/ShellContent/{name}.png once and gives its isostore address.
        /// </summary>
        internal static async Task<Uri> SaveImage(string url, string name)
        {
            string path = "Shared/ShellContent/" + name + ".png";
            if (!StorageHelper.FileExistsIsoStore(path))
                await StorageHelper.SaveToIsoStoreAsync(path, await HttpHelper.DownloadDataAsync(url));
            return new Uri("isostore:/" + path, UriKind.Absolute);
        }
    }
}
