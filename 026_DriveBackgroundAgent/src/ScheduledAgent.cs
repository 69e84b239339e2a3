/*
 * Runs as a periodic background task that finds the current position, asks the route service for
 * the commute that fits it now, and refreshes the commute live tile with that commute's best
 * track. OnInvoke either uses a position the watcher already has or starts the watcher and
 * continues in OnPositionChanged; ProcessLocation then requests a traffic update, writes the tile
 * from existing track data, or clears the tile. A traffic request ends through OnTrafficUpdated or
 * the cancellation timer, and these paths finish in OnComplete, which stops both timers, drops the
 * shared suggested commute and reports completion. Timer and tile work is posted to the
 * dispatcher.
 */
namespace Drive.BackgroundAgent
{
    using System;
    using System.Device.Location;
    using Drive.Common.Entities;
    using Drive.Common.Utils;
    using Drive.FrameworkExtensions;
    using Drive.Services;
    using Drive.Services.Interfaces;
    using Microsoft.Phone.Scheduler;
    using Microsoft.Phone.Shell;
    using Nokia.NMAA;
    using System.Linq;
    using System.Windows.Threading;
    using System.Windows;
    using System.Diagnostics;

    public class ScheduledAgent : ScheduledTaskAgent
    {
        private readonly IMyRoute myRoute;
        private readonly GeoCoordinateWatcher geoWatcher;
        private readonly INetworkInfoService networkService;

        private DispatcherTimer timer;
        private DispatcherTimer cancelationTimer;

        private ICommute suggestedComute;

        /// <summary>
        /// The handler is attached from the static constructor, so it is subscribed once per type
        /// rather than per agent instance, and through the dispatcher so Application.Current is
        /// touched on the UI thread.
        /// </summary>
        static ScheduledAgent()
        {
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                Application.Current.UnhandledException += UnhandledException;
            });
        } 

        public ScheduledAgent()
        {
            myRoute = MyRoute.Instance();
            geoWatcher = new GeoCoordinateWatcher();
            networkService = new NetworkInfoService();

            const string dataPath = @"C:\Data\Users\DefApps\AppData\";
            var settingsPath = dataPath + ApplicationHelper.ApplicationId + @"\Local\MyRoute\";

            // Initialize runs here, before the TrafficUpdated subscription and before any route
            // query made later from OnInvoke.
            myRoute.Initialize(settingsPath);
            myRoute.TrafficUpdated += OnTrafficUpdated;

            geoWatcher.PositionChanged += OnPositionChanged;

            // The cancellation timer starts counting its 24 seconds now, but gets a Tick handler
            // only in UpdateTraffic, so its ticks do nothing until a traffic request exists; the
            // one-second poll timer is started only in UpdateTraffic as well.
            DispatcherInvoke(
                delegate
                {
                    cancelationTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(24) };
                    cancelationTimer.Start();
                    timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                    timer.Tick += (sender, e) => myRoute.Poll();
                });
        }

        private static bool RunBackgroundAgentContinuously
        {
            get { return Settings.GetValue("debug.RunBackgroundAgentContinuously", true); }
        }

        private static void UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        /// <summary>
        /// If the app is offline, the route feature is switched off in settings, or location
        /// permission is denied, the error tile is shown and the run ends at once.
        /// </summary>
        protected override void OnInvoke(ScheduledTask task)
        {
            if (IsOnline == false || 
                IsMyRouteEnabled == false ||
                IsGPSEnabled == false)
            {
                UpdateErrorTile();
                OnComplete();
                return;
            }

            if (geoWatcher.Position.Location != null && !geoWatcher.Position.Location.IsUnknown)
            {
                ProcessLocation(geoWatcher.Position.Location);
            }
            else
            {
                geoWatcher.Start();
            }
        }

        /// <summary>
        /// Raised when the route service finishes a traffic request; the tile is marked as
        /// traffic-updated only when Error is None, and it uses the commute ProcessLocation stored
        /// before the request.
        /// </summary>
        private void OnTrafficUpdated(object sender, ITrafficUpdatedArgs e)
        {
            UpdateTile(suggestedComute, SuggestedTrack, e.Error == MyRouteError.None);
            OnComplete();
        }

        private void ProcessLocation(GeoCoordinate location)
        {
            var geoCoordinates = new GeoCoordinates(location.Latitude, location.Longitude);

            // Only the first suggestion for the current time is kept; it is null when there are no
            // suggestions.
            suggestedComute = myRoute.SuggestCommutes(geoCoordinates, DateTime.Now.ToUnixTimestamp()).FirstOrDefault();

            // With a suggestion and a connection, completion is deferred to the traffic callback
            // or the cancellation timer; with a suggestion but no connection the tile is written
            // from existing track data; with no suggestion the commute tile is cleared.
            if (suggestedComute != null && networkService.IsConnectionAvaliable())
            {
                UpdateTraffic(suggestedComute);
            }
            else if(suggestedComute != null)
            {
                UpdateTile(suggestedComute, SuggestedTrack, true);
                OnComplete();
            }
            else
            {
                MyRouteTileHelper.ClearCommuteTile();
                OnComplete();
            }
        }

        private void OnPositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            // Unsubscribing and stopping first means only the first reported position is
            // processed.
            geoWatcher.PositionChanged -= OnPositionChanged;
            geoWatcher.Stop();								
            ProcessLocation(e.Position.Location);
        }

        private ITrack SuggestedTrack
        {
            get
            {
                // Only the first three tracks are considered; false sorts before true, so
                // non-blocking tracks come first, then the shortest estimate. Example: A blocking
                // 10 min, B 20 min, C 15 min gives C.
                var suggestedTrack = suggestedComute.Tracks
                    .Take(3)
                    // non-blocking tracks first, then the fastest
                    .OrderBy(x=>x.IsBlocking)  
                      .ThenBy(x => x.EstimatedTime)
                    
                      .FirstOrDefault();

                return suggestedTrack;
            }
        }

        private void UpdateTraffic(ICommute commute)
        {
            // The id is captured so the cancellation timer cancels this particular request.
            var requestId = myRoute.UpdateTraffic(commute);

            DispatcherInvoke(delegate
                {
                    timer.Start();
                    // Because the cancellation timer was started in the constructor, the 24
                    // seconds count from construction, not from this call.
                    cancelationTimer.Tick += (sender, e) => CancelTrafficRequest(requestId);
                });
        }

        private void CancelTrafficRequest(uint requestId)
        {
            string.Format("traffic has been canceled after {0} seconds. request id: {1}", 
                                    cancelationTimer.Interval.Seconds, requestId);
            myRoute.CancelTraffic(requestId);
            OnComplete();
        }

        private void UpdateTile(ICommute comute, ITrack track, bool trafficUpdated)
        {
            var comuteTile = MyRouteTileHelper.FindCommuteTile();

            if (comuteTile != null)
            {
                // Each traffic level graph segment becomes a TrafficInfo of its level and percent
                // length, used to colour the tile.
                var trackColors = track.TrafficLevelGraph
                    .Select(x => new TrafficInfo((uint)x.Level,x.PercentLength))
                    .ToArray();

                // Track values are read here, and the tile data is built and applied inside the
                // dispatcher callback.
                var estimatedTime = track.EstimatedTime;
                var travelTime = track.TravelTime;
                var blocking = track.IsBlocking;
                var destinationName = comute.DestinationName;

                DispatcherInvoke(() =>
                {
                    // If building the tile data runs out of memory, empty tile data is written
                    // instead.
                    try
                    {
                        var flipTileData = MyRouteTileHelper.CreateTileData(estimatedTime, travelTime, blocking, destinationName, trackColors, true, true, true);
                        comuteTile.Update(flipTileData);
                    }
                    catch (OutOfMemoryException)
                    {
                        comuteTile.Update(MyRouteTileHelper.EmptyTileData);
                    }
                });
            }
        }

        private void UpdateErrorTile()
        {
            var comuteTile = MyRouteTileHelper.FindCommuteTile();

            if (comuteTile != null)
            {
                DispatcherInvoke(() =>
                    {
                        // There is no track data here; the three flags let the tile show which
                        // condition failed.
                        var flipTileData = MyRouteTileHelper.CreateTileData(TimeSpan.Zero, TimeSpan.Zero, false, null, null, IsOnline, IsGPSEnabled, IsMyRouteEnabled);
                        comuteTile.Update(flipTileData);
                    });
            }
        }

        /// <summary>
        /// Posted to the dispatcher, so it runs after tile updates posted earlier and
        /// NotifyComplete comes last.
        /// </summary>
        private void OnComplete()
        {
            DispatcherInvoke(() =>
                                 {
                                     timer.Stop();
                                     cancelationTimer.Stop();

                                     suggestedComute = null;
                                     NotifyComplete();
                                 });
        }

        private static void DispatcherInvoke(Action act)
        {
            Deployment.Current.Dispatcher.BeginInvoke(act);
        }

        /// <summary>
        /// Requires both the stored "online" preference, true when absent, and an enabled network
        /// connection.
        /// </summary>
        private bool IsOnline
        {
            get
            {
                bool stateOnline = Settings.GetValue("online", true); 
                return stateOnline && networkService.IsConnectionEnabled();
            }
        }

        private Boolean IsGPSEnabled
        {
            get
            {
                // Only an explicit Denied counts as disabled; any other permission state passes.
                return !geoWatcher.Permission.Equals(GeoPositionPermission.Denied);
            }
        }

        private static Boolean IsMyRouteEnabled
        {
            get
            {
                return Settings.GetValue("myRouteUserEnabled", true);
            }
        }
    }
}
