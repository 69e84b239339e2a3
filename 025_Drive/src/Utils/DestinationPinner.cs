/*
 * Pins a destination as a start-screen tile and checks whether it is already pinned. Both paths
 * build the same query string from the destination, and the pinned check finds a tile by searching
 * for that string inside each active tile's navigation URI.
 */
using System;
using System.Linq;
using Drive.Entities;
using Microsoft.Phone.Shell;

namespace Drive.Utils
{
    public static class DestinationPinner
    {
        const char ZERO_WIDTH_SPACE = '\u200B';

        public static bool IsDestinationPinned(Destination destination)
        {
            return GetTileForDestination(destination) != null;
        }

        public static void PinDestination(Destination destination)
        {
            StandardTileData tileData = CreateStandardTileData(destination);
            // The tile opens the app at /_default with the destination's query string, which is
            // what GetTileForDestination later looks for.
            var relativeUri = "/_default" + InternalUriHelper.ToQueryString(destination);
            ShellTile.Create(new Uri(relativeUri, UriKind.Relative), tileData, false);
        }

        private static StandardTileData CreateStandardTileData(Destination destination)
        {
            var tileData = new FlipTileData();
            tileData.SmallBackgroundImage = new Uri("Assets/Images/AppIcons/pintostart_small_159.png", UriKind.Relative);
            tileData.BackgroundImage = new Uri("Assets/Images/AppIcons/pintostart_medium_336.png", UriKind.Relative);
            tileData.WideBackgroundImage = new Uri("Assets/Images/AppIcons/pintostart_large_691.png", UriKind.Relative);

            // AddressTitle must be non-null, since AdjustTileTitle calls StartsWith on it.
            tileData.Title = AdjustTileTitle(destination.AddressTitle);
            return tileData;
        }
        /// <summary>
        /// If title begins with @ char, then prepend it with ZERO_WIDTH_SPACE
        /// </summary>
        private static string AdjustTileTitle(string title)
        {
            if (title.StartsWith("@"))
            {
                title = ZERO_WIDTH_SPACE + title;
            }
            return title;
        }

        private static ShellTile GetTileForDestination(Destination destination)
        {
            string linkingUri = InternalUriHelper.ToQueryString(destination);
            // A substring match rather than equality, because the stored URI also carries the
            // /_default prefix; the first matching tile wins.
            return ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains(linkingUri));
        }
    }
}
