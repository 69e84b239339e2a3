/*
 * Supplies Pinner with the car-location tile: a flip tile with small, medium and wide images and
 * the localized feature title, which opens the car-location view.
 */
using Drive.Common.Assets.i18n;
using Microsoft.Phone.Shell;
using System;

namespace Drive.Utils
{
    public class MyCarLocationPinner : Pinner
    {
        #region Pinner

        protected override ShellTileData CreateTile()
        {
            return CreateFlipTileData();
        }
        private static ShellTileData CreateIconicTileData()
        {
            return new IconicTileData
            {
                IconImage = new Uri("Assets/Images/MyCarLocation/pintostart_tile_mycar_159.png", UriKind.Relative),
                SmallIconImage = new Uri("Assets/Images/MyCarLocation/pintostart_tile_mycar_159.png", UriKind.Relative),
                Title = StringResources.wp_drive_myCarLocation_featureName_e00
            };
        }

        private static ShellTileData CreateFlipTileData()
        {
            // Sets small, medium and wide faces, so the pinned tile can be resized to wide; the
            // iconic builder above has no wide image.
            return new FlipTileData
            {
                SmallBackgroundImage = new Uri("Assets/Images/MyCarLocation/pintostart_tile_mycar_159.png", UriKind.Relative),
                BackgroundImage = new Uri("Assets/Images/MyCarLocation/pintostart_mycar_336.png", UriKind.Relative),
                WideBackgroundImage = new Uri("Assets/Images/MyCarLocation/pintostart_tile_mycar_691.png", UriKind.Relative),
                Title = StringResources.wp_drive_myCarLocation_featureName_e00
            };
        }

        protected override string Uri
        {
            // Pinner uses this both as the tile's navigation target and as the substring that
            // finds an already pinned tile. It must therefore differ from other tiles' URIs, such
            // as the commute tile's view=myroute.
            get { return "/_default?view=mycarlocation"; }
        }

        #endregion // Pinner
    }
}
