/*
 * Refreshes the pinned commute live tile from the app's services, either on demand or from a
 * five-minute dispatcher timer. If the feature is unsupported, the tile is removed. If the user
 * setting, network state or positioning rules out a calculation, a status-only tile is written.
 * Otherwise the first suggested commute for the current position is taken and its best track is
 * shown. When traffic is stale and the caller allows it, a traffic update is requested first and
 * the tile is written from its callback.
 */
using Drive.Common.Utils;
using Drive.FrameworkExtensions;
using Drive.Services.Interfaces;
using Microsoft.Phone.Shell;
using System;
using System.Linq;
using Nokia.NMAA;
using Drive.Common.Entities;
using DateTimeExtension = Drive.FrameworkExtensions.DateTimeExtension;
using Drive.Common.Assets.i18n;

namespace Drive.Utils
{
    public class LiveTileHelper
    {
        public static void CreateEmptyTile()
        {
            try
            {
                // Any exception while creating the tile is swallowed, so a failed create leaves no
                // tile and reports nothing.
                ShellTile.Create(new Uri("/_default?view=myroute", UriKind.Relative), MyRouteTileHelper.EmptyTileData, true);
            }
            catch
            {
                // CTR-8645
                // System.OutOfMemoryException takes place [eventually] when executing "activate" command (via LaunchFeatures) from System Settings
            }
        }

        /// <summary>
        /// Updates the live tile if it has been pinned.
        /// </summary>
        public static void UpdateLiveTile(bool canUpdateTraffic = false)
        {
            var appSettings = ApplicationContext.Services.AppSettings;
            var myRoute = ApplicationContext.Services.MyRoute;
            var myRouteAvailability = ApplicationContext.Services.MyRouteAvailability;
            var positioning = ApplicationContext.Services.Positioning;
            // If the Commute is not supported, remove the tile...
            if (!myRouteAvailability.IsSupported)
            {
                MyRouteTileHelper.RemoveCommuteTile();
                return;
            }

            var tile = MyRouteTileHelper.FindCommuteTile();
            if (tile != null)
            {
                // Only Available_Offline counts as offline; every other availability state is
                // treated as online.
                var isOnline = myRouteAvailability.State != MyRouteAvailabilityState.Available_Offline;
                // If the user is not enabled for this feature or we don't know we can't calculate the commute 
                // we have to update the tooltip of the live tile...
                if (!appSettings.MyRouteUserEnabled
                    || !isOnline
                    || !positioning.Enabled)
                {
                    // Zero times, no destination and no traffic; the last three arguments carry
                    // which of the three conditions failed.
                    var tileData = MyRouteTileHelper.CreateTileData(
                        TimeSpan.Zero, TimeSpan.Zero, false, null, null,
                        isOnline,
                        positioning.Enabled,
                        appSettings.MyRouteUserEnabled);
                    tile.Update(tileData);
                    return;
                }

                var currentPosition = positioning.Position;
                if (currentPosition != null)
                {
                    // Only the first suggestion is used, looked up with the current position and
                    // the current time as a Unix timestamp.
                    var commute = myRoute.SuggestCommutes(
                        GeoHelper.ToNMAACoordinates(currentPosition), DateTime.Now.ToUnixTimestamp()).FirstOrDefault();
                    if (commute != null)
                    {
                        Action updateAction = () =>
                        {
                            // Only the first three tracks are considered. Among them, non-blocking
                            // tracks sort first (false before true), then the shortest estimated
                            // time wins. For example, A blocking at 10 min and B clear at 20 min
                            // gives B.
                            var track = commute.Tracks
                                .Take(3)
                                .OrderBy(x => x.IsBlocking)
                                .ThenBy(x => x.EstimatedTime)
                                .FirstOrDefault();

                            if (track != null)
                            {
                                // HasValidTraffic is checked again inside the action, so when the
                                // action runs after UpdateTraffic it sees the refreshed state.
                                // Without valid traffic the graph is passed as null.
                                var trafficLevelInfo = myRoute.HasValidTraffic(commute)
                                    ? track.TrafficLevelGraph
                                        .Select(x => new TrafficInfo((uint)x.Level, x.PercentLength))
                                    : null;

                                var tileData = MyRouteTileHelper.CreateTileData(
                                    track.EstimatedTime, track.TravelTime, track.IsBlocking, commute.DestinationName,
                                    trafficLevelInfo, true, true, true);

                                tile.Update(tileData);
                            }
                        };

                        // With canUpdateTraffic false, the default, the tile is written at once
                        // with whatever traffic exists; the timer tick passes true.
                        if (myRoute.HasValidTraffic(commute) || !canUpdateTraffic)
                            updateAction();
                        else
                            myRoute.UpdateTraffic(commute, (DateTime date) => { updateAction(); }, (MyRouteError error) => { updateAction(); }, false);
                        return;
                    }
                    
                }
                // Reached when there is no position or no suggested commute.
                MyRouteTileHelper.ClearCommuteTile();
            }
        }

        static readonly TimeSpan PERIODIC_UPDATE_INTERVAL = TimeSpan.FromMinutes(5);
        private static System.Windows.Threading.DispatcherTimer updateTimer;
        
        public static void StartPeriodicTileUpdate()
        {
            // The field holds the only reference StopPeriodicTileUpdate uses to detach and stop
            // the timer.
            updateTimer = new System.Windows.Threading.DispatcherTimer();
            updateTimer.Interval = PERIODIC_UPDATE_INTERVAL;
            updateTimer.Tick += OnUpdateTimerTick;
            updateTimer.Start();
        }

        public static void StopPeriodicTileUpdate()
        {
            if (updateTimer != null)
            {
                updateTimer.Tick -= OnUpdateTimerTick;
                updateTimer.Stop();
                updateTimer = null;
            }
        }

        /// <summary>
        /// A DispatcherTimer ticks on the UI thread; each tick forces an update that may refresh
        /// traffic first.
        /// </summary>
        private static void OnUpdateTimerTick(object sender, EventArgs e)
        {
            UpdateLiveTile(true);
        }
    }
}
