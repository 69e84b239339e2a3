/*
 * Builds and manages the commute live tile. It picks a warning level by comparing the estimated
 * and usual travel times, renders a traffic image control twice into one bitmap to produce wide
 * and normal PNGs in isolated storage, and returns tile data that points at those files. Image
 * writes are serialized through a named mutex, so other code using the same name waits on the same
 * lock. Tile lookup matches active tiles by navigation URI, and the clear and remove helpers act
 * only when such a tile exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drive.Common.Assets.i18n;
using Drive.Common.Controls;
using Drive.Common.Entities;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;


namespace Drive.Common.Utils
{
    public static class MyRouteTileHelper
    {
        public const string MY_COMMUTE_URI = "/_default?view=myroute";
        private const string EMPTY_TILE_ICON_SMALL = "Assets/Images/commute_empty_tile_small.png";
        private const string EMPTY_TILE_ICON_NORMAL = "Assets/Images/commute_empty_tile_normal.png";
        private const string EMPTY_TILE_ICON_WIDE = "Assets/Images/commute_empty_tile_wide.png";
        private const string WARNING_TILE_ICON_SMALL = "Assets/Images/commute_warning_tile_small.png";
        /// <summary>
        /// Threshold in minutes: a route is flagged as a traffic warning only when the estimate
        /// exceeds the normal travel time by more than this.
        /// </summary>
        private const int TRAFFIC_ALERT_TIME_DIFF = 5;

        /// <summary>
        /// Isolated-storage paths of the rendered images: index 0 is the normal tile and index 1
        /// the wide tile. CreateTileData writes both files, and TILE_DATA points at them.
        /// </summary>
        private static readonly String[] FULL_TILE_PATHES =
        {
            "Shared\\ShellContent\\NormalTile.png",
            "Shared\\ShellContent\\WideTile.png"
        };

        /// <summary>
        /// Built on first access and then reused; this artwork is shown when there is no commute
        /// data to render.
        /// </summary>
        private static readonly Lazy<FlipTileData> EMPTY_TILE_DATA = new Lazy<FlipTileData>(() =>
        {
            return new FlipTileData
            {
                SmallBackgroundImage = new Uri(EMPTY_TILE_ICON_SMALL, UriKind.Relative),
                BackgroundImage = new Uri(EMPTY_TILE_ICON_NORMAL, UriKind.Relative),
                WideBackgroundImage = new Uri(EMPTY_TILE_ICON_WIDE, UriKind.Relative),
                Title = StringResources.wp7_drive_mycommute_MenuEntry
            };
        });

        /// <summary>
        /// A single shared instance: CreateTileData sets its small image and returns it, so every
        /// caller holds the same object and sees the icon from the last call.
        /// </summary>
        private static readonly Lazy<FlipTileData> TILE_DATA = new Lazy<FlipTileData>(() =>
        {
            return new FlipTileData
            {
                BackgroundImage = new Uri("isostore:\\" + FULL_TILE_PATHES[0], UriKind.Absolute),
                WideBackgroundImage = new Uri("isostore:\\" + FULL_TILE_PATHES[1], UriKind.Absolute),
                Title = StringResources.wp7_drive_mycommute_MenuEntry
            };
        });
        public static FlipTileData EmptyTileData { get { return EMPTY_TILE_DATA.Value; } }
        public static FlipTileData TileData { get { return TILE_DATA.Value; } }

        /// <summary>
        /// Example: estimatedTime 32 min and travelTime 25 min, not blocked, differ by 7, which is
        /// above 5, so the level is TrafficWarning; a difference of exactly 5 stays Normal. A
        /// blocked route takes precedence over any time difference.
        /// </summary>
        public static FlipTileData CreateTileData(TimeSpan estimatedTime, TimeSpan travelTime,
            bool isBlocked, string destination, IEnumerable<TrafficInfo> trafficLine,
            bool isOnline, bool isGPSEnabled, bool isEnabled)
        {
            var warningLevel = WarningLevel.Normal;

            if (isBlocked)
            {
                warningLevel = WarningLevel.Blocked;
            }
            else if ((estimatedTime.TotalMinutes - travelTime.TotalMinutes) > TRAFFIC_ALERT_TIME_DIFF)
            {
                warningLevel = WarningLevel.TrafficWarning;
            }

            var tileImage = new TrafficTileImage();
            tileImage.Update(estimatedTime, destination, trafficLine, warningLevel, isOnline, isGPSEnabled, isEnabled);
            // The wide layout is rendered first. The bitmap takes its size from the control at
            // this point, and each save crops to the control's current RenderSize.
            tileImage.SetState(true);
            var normalTileBitmap = new WriteableBitmap(tileImage, null);
            normalTileBitmap.Invalidate();
            normalTileBitmap.SaveImage(FULL_TILE_PATHES[1], tileImage.RenderSize);

            // Render draws over the existing pixels, so the wide image is wiped before the normal
            // layout is drawn into the same bitmap.
            Array.Clear(normalTileBitmap.Pixels, 0, normalTileBitmap.Pixels.Length);
            tileImage.SetState(false);
            normalTileBitmap.Render(tileImage, null);
            normalTileBitmap.Invalidate();
            normalTileBitmap.SaveImage(FULL_TILE_PATHES[0], tileImage.RenderSize);
            // Any warning, an offline state or a disabled state switches the small tile to the
            // warning icon.
            var iconFile = warningLevel != WarningLevel.Normal || isOnline == false || isEnabled == false ? WARNING_TILE_ICON_SMALL : EMPTY_TILE_ICON_SMALL;
            TileData.SmallBackgroundImage = new Uri(iconFile, UriKind.Relative);
            return TileData;
        }

        /// <summary>
        /// Resets an existing commute tile to the empty artwork, and does nothing if no such tile
        /// is pinned.
        /// </summary>
        public static void ClearCommuteTile()
        {
            var shellTile = FindCommuteTile();
            if (shellTile != null)
            {
                shellTile.Update(EmptyTileData);
            }
        }

        public static void RemoveCommuteTile()
        {
            var shellTile = FindCommuteTile();
            if (shellTile != null)
            {
                shellTile.Delete();
            }
        }

        /// <summary>
        /// Returns the first active tile whose navigation URI contains MY_COMMUTE_URI. It returns
        /// null when no tile matches or when reading the active tiles throws
        /// TypeInitializationException.
        /// </summary>
        public static ShellTile FindCommuteTile()
        {
            ShellTile shellTile = null;
            try
            {
                // The substring match means a tile whose URI carries extra text around the commute
                // path still counts.
                shellTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains(MY_COMMUTE_URI));
            }
            catch (TypeInitializationException) //weird exception that we're receiving
            {
            }

            return shellTile;
        }

        /// <summary>
        /// Encodes the bitmap as a PNG, cropped to cropSize, into isolated storage while holding
        /// the LIVE_TILE_IMAGES mutex, so concurrent writers don't interleave on the same files.
        /// </summary>
        private static void SaveImage(this WriteableBitmap bitmap, string filepath, Size cropSize)
        {
            var mreLock = false;
            using (var mutex = new Mutex(false, MutexNames.LIVE_TILE_IMAGES))
            {
                try
                {
                    try
                    {
                        // Waits at most 100 ms; on a timeout mreLock stays false and the image is
                        // not written at all.
                        mreLock = mutex.WaitOne(100);
                    }
                    catch (Exception)
                    {
                        // Any exception from the wait is treated as owning the lock, so the write
                        // goes ahead and the finally block attempts a release.
                        mreLock = true;
                    }

                    if (mreLock == true)
                    {
                        using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            using (var stream = new IsolatedStorageFileStream(filepath, FileMode.OpenOrCreate, appStorage))
                            {
                                var encoded = new LowMemoryPngEncoder();
                                encoded.Encode(bitmap, stream, cropSize);
                            }
                        }
                    }
                }
                finally   // release the mutex
                {
                    // Releases only when the lock was counted as held, since releasing a mutex
                    // that is not owned throws.
                    if (mreLock == true)
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }

        }
    }
}
