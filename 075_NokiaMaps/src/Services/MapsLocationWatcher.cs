/*
 * Wraps the map control's location source in one shared watcher, created lazily through Current.
 * It offers a throttled PeriodicLocationUpdated event, an awaitable wait for a full GPS fix, and a
 * shared "my position" SearchResult that static handlers keep updated. Start and Stop subscribe
 * and unsubscribe the throttling handler on the source and start or stop it. Subscribing to the
 * event, setting DataSource and constructing the instance all go through Start, which does nothing
 * while user positioning is disabled in settings.
 */
using Nokia.Maps.OneWorld;
using Nokia.Maps.Services.Entities.Place;
using System;
using System.Device.Location;
using Microsoft.Phone.Shell;
using Nokia.Maps.i18n;
using System.Threading.Tasks;

namespace Nokia.Maps.Services
{
    /// <summary>
    /// MapsLocationWatcher helps in finding the location provider and provides 
    /// methods to start and stop it.
    /// </summary>
    public class MapsLocationWatcher
    {
        /// <summary>
        /// In seconds; WaitForGpsFix() turns it into a TimeSpan.
        /// </summary>
        public const int DefaultGpsTimeout = 15; // 15s
        /// <summary>
        /// In milliseconds, because it is compared with differences of Environment.TickCount.
        /// </summary>
        private const int LocationUpdateInterval = 15 * 1000; // 15s

        /// <summary>
        /// Static reference to the current location. It is initialized in
        /// GetMyPositionResult and updated whenever a location 
        /// has been received.
        /// </summary>
        private static SearchResult myPositionResult;
        private LocationDataSource dataSource;
        private LocationChangedEventHandler periodicLocationUpdated;
        private int lastLocationUpdateTime;
        /// <summary>
        /// Shared by every caller of WaitForGpsFix, so concurrent waits join one pending task
        /// instead of each subscribing its own handler.
        /// </summary>
        private static TaskCompletionSource<bool> waitAsync;

        private MapsLocationWatcher()
        {
            // Goes through the DataSource setter, which always ends in Start(). Creating the
            // singleton may therefore start the location source.
            DataSource = LocationDataSource.None;
        }

        /// <summary>
        /// Event that is raised at most once per update interval when the location changes.
        /// Adding a handler starts the location source.
        /// </summary>
        public event LocationChangedEventHandler PeriodicLocationUpdated
        {
            add
            {
                periodicLocationUpdated += value;
                // Start() removes its handlers before adding them again, so each new subscriber
                // can call it without duplicating the source subscription.
                Start();
            }
            remove
            {
                periodicLocationUpdated -= value;
            }
        }

        //readonly implementation of the lazy<T> type.
        private static readonly System.Lazy<MapsLocationWatcher> PrivateInstance = new System.Lazy<MapsLocationWatcher>(() =>
        {
            return new MapsLocationWatcher();
        });

        /// <summary>
        /// Returns the current positioning provider
        /// </summary>
        public static MapsLocationWatcher Current
        {
            get
            {
                return PrivateInstance.Value;
            }
        }

        public LocationDataSource DataSource
        {
            get { return dataSource; }
            set
            {
                // Stop() runs only when the source really changes, but Start() runs on every
                // assignment, even when the value is unchanged.
                if (value != dataSource)
                {
                    Stop();
                    dataSource = value;
                }
                Start();
            }
        }

        public bool EnableMapMatching
        {
            get
            {
                // Map matching exists only on NmaaLocationSource; for any other source the getter
                // reports false and the setter is ignored.
                var source = LocationSource as NmaaLocationSource;
                return (source != null && source.IsMapMatchingEnabled);
            }
            set
            {
                var source = LocationSource as NmaaLocationSource;
                if (source != null)
                {
                    source.IsMapMatchingEnabled = value;
                }
            }
        }

        static ILocationSource LocationSource
        {
            get
            {
                // Read again on every access, so all members act on whatever source the map
                // control holds at that moment.
                return MapService.Current.MapControl.LocationSource;
            }
        }

        public static async Task<bool> WaitForGpsFix()
        {
            return await WaitForGpsFix(DefaultGpsTimeout);
        }

        public static async Task<bool> WaitForGpsFix(int timeout)
        {
            // If a wait is still pending, the new caller gets that same task, and its own timeout
            // is not applied.
            if (waitAsync != null && waitAsync.Task.IsCompleted == false)
            {
                return await waitAsync.Task;
            }

            EventHandler<GeoCoordinate> handler = null;
            handler = (s, e) =>
            {
                // Statuses below Full do not complete the wait; only a full fix does, and the
                // handler then unsubscribes itself.
                if (LocationSource.Status == LocationStatus.Full)
                {
                    waitAsync.SetResult(true);
                    LocationSource.LocationChanged -= handler;
                }
            };

            waitAsync = new TaskCompletionSource<bool>();
            // With no positioning at all the result is false at once, and with a fix already
            // present it is true, so neither case subscribes a handler.
            if (LocationSource.Status == LocationStatus.None)
            {
                waitAsync.SetResult(false);
            }
            else if (LocationSource.Status == LocationStatus.Full)
            {
                waitAsync.SetResult(true);
            }
            else
            {
                LocationSource.LocationChanged += handler;
            }

            try
            {
                // With the default of 15, a source still not at Full after 15 seconds raises
                // TimeoutException, which the catch turns into a false result.
                return await waitAsync.Task.WithTimeout(TimeSpan.FromSeconds(timeout));
            }
            catch (TimeoutException)
            {
                // timeout: stop waiting and return false
                waitAsync.SetResult(false);
            }
            finally
            {
                if (waitAsync != null && waitAsync.Task.IsCompleted == false)
                {
                    waitAsync.SetResult(true);
                }

                // Runs on every path, so a handler that never saw a Full status does not stay
                // attached to the source.
                LocationSource.LocationChanged -= handler;
            }

            return waitAsync.Task.Result;
        }

        /// <summary>
        /// Returns a reference to the position marker
        /// </summary>
        /// <returns>Reference to the position marker</returns>
        public static SearchResult GetMyPositionResult()
        {
            // The shared result and its two static handlers are created only once; later calls
            // reuse them, so the handlers are never added twice.
            if (myPositionResult == null)
            {
                myPositionResult = new SearchResult()
                {
                    Title = LocalizedResourceStrings.DIRECTIONS_MYPOSITION,
                    IsMyPosition = true,
                    Location = GeoCoordinate.Unknown
                };
                LocationSource.StatusChanged += OnStatusChanged;
                LocationSource.LocationChanged += OnLocationChanged;
            }

            if (LocationSource.Status == LocationStatus.None)
            {
                // Without positioning, the caller gets a separate copy marked as preserved, with
                // no title, so the shared instance is left unchanged.
                var placeholderResult = myPositionResult.Clone();
                placeholderResult.Title = null;
                placeholderResult.Location = LocationSource.Location;
                placeholderResult.IsPreserved = true;
                return placeholderResult;
            }
            // Returns the shared instance itself, so the caller's object keeps changing as the
            // static handlers update it.
            return UpdatePositionResult();
        }

        public void Start()
        {
            if (!SettingsService.Current.ApplicationSettings.IsUserPositioningEnabled)
            {
                return;
            }

            // Removing before adding keeps exactly one subscription however often Start() is
            // called.
            LocationSource.LocationChanged -= OnPeriodicLocationChanged;
            LocationSource.LocationChanged += OnPeriodicLocationChanged;
            LocationSource.Start();
            PhoneApplicationService.Current.Closing -= ApplicationClosing;
            PhoneApplicationService.Current.Closing += ApplicationClosing;
        }

        public void Stop()
        {
            LocationSource.LocationChanged -= OnPeriodicLocationChanged;
            LocationSource.Stop();
        }

        static SearchResult UpdatePositionResult()
        {
            SearchResult myPos = myPositionResult;
            // Title and location change only with a full fix, and the last known values stay
            // otherwise. IsPreserved is cleared in every case.
            if (LocationSource.Status == LocationStatus.Full)
            {
                myPos.Title = Nokia.Maps.i18n.LocalizedResourceStrings.DIRECTIONS_MYPOSITION;
                myPos.Location = LocationSource.Location;
            }
            myPos.IsPreserved = false;
            return myPos;
        }
        
        static void OnStatusChanged(object sender, LocationStatus loc)
        {
            UpdatePositionResult();
        }

        static void OnLocationChanged(object sender, System.Device.Location.GeoCoordinate coord)
        {
            UpdatePositionResult();
        }

        void OnPeriodicLocationChanged(object sender, System.Device.Location.GeoCoordinate coord)
        {
            // Integer subtraction stays correct across a TickCount wrap. For example, last = 10000
            // and now = 26000 gives 16000, which is above 15000, so the event fires. At 24000 the
            // difference is 14000, so the update is dropped and the timestamp stays the same.
            int delta = (int)Environment.TickCount - lastLocationUpdateTime;
            if (delta > LocationUpdateInterval)
            {
                lastLocationUpdateTime = Environment.TickCount;
                if (periodicLocationUpdated != null)
                {
                    periodicLocationUpdated(this, new LocationChangedEventArgs(coord));
                }
            }
        }

        void ApplicationClosing(object sender, ClosingEventArgs e)
        {
            // Unsubscribes itself so the handler runs once per Start(); a later Start() attaches
            // it again.
            PhoneApplicationService.Current.Closing -= ApplicationClosing;
            Stop();
        }
    }
}
