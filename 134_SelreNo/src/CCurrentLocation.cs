/*
 * Tracks the device position with a default-accuracy geo watcher and, after its first new fix, a
 * high-accuracy one, and reports through three public callbacks. Events reach
 * handlePositionCommon, via the UI dispatcher except for high-accuracy fixes. The first new fix is
 * published at once and then sent for a place name. Other fixes go to a cache that
 * useLastKnownLocation can replay. A one-shot 30-second timer raises the no-location callback
 * unless onFirstLocationNameFoundDelegation disposes it first.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using Microsoft.Phone.Shell;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SelreNo;
using SelreNo.Utils;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Microsoft.Phone.Controls;
using System.Device.Location;
using SelreNo.ValvaTia;

namespace SelreNo
{
    public class CCurrentLocation : CDetectedLocation
    {
        public CCurrentLocation()
        {
        }
        ~CCurrentLocation()
        {
        }

        // constants
        private const int NOLOCATION_TIMER = 30000;

        // class members
        private GeoCoordinateWatcher m_watcherDefault;
        /// <summary>
        /// StartLocationServiceGPS returns early while this is set, so at most one high-accuracy
        /// watcher is created and subscribed.
        /// </summary>
        private GeoCoordinateWatcher m_watcherHigh;
        private CCachedLocation m_cached = new CCachedLocation();
        public CurrentLocationDelegate m_currentLocationDetected;
        public CurrentLocationNameDelegate m_currentLocationNameFound;
        public NoCurrentLocationDelegate m_noCurrentLocationCallback;
        /// <summary>
        /// Fallback coordinates, applied only when the emulator reports location Disabled.
        /// </summary>
        private double m_dLatDefault = 37.791083;
        private double m_dLonDefault = -122.39542;
        /// <summary>
        /// Counts fixes that differ from the stored point; the value 1 marks the first fix (see
        /// isFirstShot).
        /// </summary>
        private int m_nDetectionCounter = 0;
        /// <summary>
        /// Counts high-accuracy fixes; reaching 2 stops the default watcher.
        /// </summary>
        private int m_nGPSCounter = 0;
        /// <summary>
        /// Null once the timer has fired or been cancelled.
        /// </summary>
        private Timer m_tNoLocation;

        public void StartLocationServiceDefault()
        {
            // initialize default watcher
            m_watcherDefault = new GeoCoordinateWatcher(GeoPositionAccuracy.Default)
            {
                MovementThreshold = 20 //Distance in meters
            };

            //Event handler
            m_watcherDefault.StatusChanged += new EventHandler<GeoPositionStatusChangedEventArgs>(watcher_StatusChanged);
            m_watcherDefault.PositionChanged += new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(watcher_PositionChangedDefault);
            // Due time 30000 ms with period 0 makes the timer fire once, on a thread-pool thread,
            // which is why NoLocation_TimerProc dispatches its callback.
            m_tNoLocation = new System.Threading.Timer(NoLocation_TimerProc);
            m_tNoLocation.Change(NOLOCATION_TIMER, 0);

            //Start retrieving the coordinates
            m_watcherDefault.Start();
        }

        private void NoLocation_TimerProc(object state)
        {
            // Released before the checks, so onFirstLocationNameFoundDelegation later finds
            // nothing to cancel.
            if (m_tNoLocation != null)
            {
                m_tNoLocation.Dispose();
                m_tNoLocation = null;
            }
            // An address already present means location succeeded, so no callback is raised.
            if (isAddressAvailable())
            {
                return;
            }

            // don't call back when user is manually looking for location already
            if (App.m_location is CManualLocation)
            {
                return;
            }
            if (!App.isEULAViewed())
            {   // don't call back unless the settings page is covering search page
                return;
            }
            if (m_noCurrentLocationCallback != null)
            {
                // Marshalled to the UI thread because this runs on the timer's thread.
                Deployment.Current.Dispatcher.BeginInvoke(() => m_noCurrentLocationCallback());
            }
        }

        public void StartLocationServiceGPS()
        {
            if (m_watcherHigh != null)
            {
                return;
            }

            // initialize high accuracy watcher
            m_watcherHigh = new GeoCoordinateWatcher(GeoPositionAccuracy.High)
            {
                MovementThreshold = 20 //Distance in meters
            };

            //Event handler
            m_watcherHigh.StatusChanged += new EventHandler<GeoPositionStatusChangedEventArgs>(watcher_StatusChanged);
            m_watcherHigh.PositionChanged += new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(watcher_PositionChangedGPS);
            // Reset so that the second fix from this new watcher is the one that stops the default
            // watcher.
            m_nGPSCounter = 0;

            //Start retrieving the coordinates
            m_watcherHigh.Start();
        }

        private void watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            // some GUI action causes watcher event to go to background thread
            //  need dispatcher sync back to foreground UI thread
            Deployment.Current.Dispatcher.BeginInvoke(() => MyStatusChanged(e));
        }

        private void MyStatusChanged(GeoPositionStatusChangedEventArgs e)
        {
            // Only Ready and Disabled are handled; other statuses, such as Initializing or NoData,
            // do nothing.
            switch (e.Status)
            {
                case GeoPositionStatus.Ready:
                    {
                        // Assigns OFF, replacing all other flags; the next fix reaching
                        // handlePositionCommon clears it, so isGeoLocationOff reports true until
                        // then.
                        m_state = CLocationBase.LOCATION_STATE_OFF;
                        if (App.isEULAViewed() && m_currentLocationDetected != null)
                        {   // let EULA take user to location settings, alert dialog locks up emulator
                            m_currentLocationDetected();
                        }
                    }
                    break;
                case GeoPositionStatus.Disabled:
                    {
                        // On the emulator a disabled service is replaced by the fixed default
                        // point, published and sent for a name like a real fix.
                        if (Microsoft.Devices.Environment.DeviceType == Microsoft.Devices.DeviceType.Emulator)
                        {   // some location services do not get back immediately to enable fast startup
                            m_ptLocation.X = m_dLatDefault;
                            m_ptLocation.Y = m_dLonDefault;
                            m_state = CLocationBase.LOCATION_STATE_POINT;
                            if (m_currentLocationDetected != null)
                            {
                                m_currentLocationDetected();
                            }
                            ConvertToName(m_ptLocation);
                        }
                        else
                        {
                            // NODATA replaces all flags, so isLocationNoData becomes true and the
                            // callback can check it.
                            m_state = CLocationBase.LOCATION_STATE_NODATA;
                            if (m_currentLocationDetected != null)
                            {
                                m_currentLocationDetected();
                            }
                        }
                    }
                    break;
            }
        }

        private void watcher_PositionChangedDefault(object sender,
            GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => handlePositionCommon(e.Position, false));
        }

        private void watcher_PositionChangedGPS(object sender,
            GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            m_nGPSCounter++;
            // Once two high-accuracy fixes have arrived, the default watcher is redundant.
            if (m_nGPSCounter == 2)
            {   // call default service no longer
                if (m_watcherDefault != null)
                {
                    m_watcherDefault.Stop();
                }
            }
            // Wraps 101 back to 10, so the counter never equals 2 again and Stop is not repeated.
            if (m_nGPSCounter > 100)
            {   // RunTimeError[OutOfMemoryException] doesn't help and this callback invocation isn't trapped in try-catch so just rollover
                m_nGPSCounter = 10;
            }
            // Called directly on the raising thread, unlike the default watcher's handler.
            handlePositionCommon(e.Position, true);
        }

        private void handlePositionCommon(GeoPosition<GeoCoordinate> pos, bool bGPS)
        {
            // Any fix proves the service works, so the OFF bit set by Ready is cleared even when
            // the point is unchanged.
            m_state &= ~LOCATION_STATE_OFF;
            // X holds latitude and Y longitude; a fix equal to the stored point returns early
            // without being counted.
            if (m_ptLocation.X == pos.Location.Latitude && m_ptLocation.Y == pos.Location.Longitude)
            {
                return;
            }

            m_nDetectionCounter++;
            // Wraps 32766 to 10 so isFirstShot cannot become true again.
            if (m_nDetectionCounter >= 32766)
            {   // this should happen when you run this 32766+ times
                m_nDetectionCounter = 10;
            }

            bool bFirstShot = false;
            // The first fix is published only while the app's active location is a
            // CCurrentLocation; a first fix from the default watcher also starts the high-accuracy
            // watcher.
            if (isFirstShot())
            {   // first time millisecond measurements suggest there is an associated GPS reading 
                //   make GPS reading as soon as it is available without bothering about gps based ok or cache
                if (App.m_location is CCurrentLocation)
                {
                    bFirstShot = true;
                    UseFirstLocation(pos, bGPS);
                }
                if (bGPS == false)
                {
                    StartLocationServiceGPS();
                }
            }
            // Every fix not published as a first shot is cached, including a first fix taken while
            // another location type is active.
            if (!bFirstShot)
            {   // cache it because it appears to be good enough
                m_cached.saveLastDetected(pos, bGPS);
            }
        }

        private bool isFirstShot()
        {
            return m_nDetectionCounter == 1;
        }

        public bool useLastKnownLocation()
        {
            // Switches the active location before checking the cache, so it stays switched even
            // when false is returned.
            App.m_location = App.m_currentLocation;
            CDetectedLocation loc = m_cached.getLastDetected();
            if (loc != null)
            {
                UseCachedLocation(loc);
                return true;
            }
            return false;
        }

        private void UseFirstLocation(GeoPosition<GeoCoordinate> pos, bool bGPSLocation)
        {
            setLocation(pos, bGPSLocation);
            m_ptLocation.X = pos.Location.Latitude;
            m_ptLocation.Y = pos.Location.Longitude;
            m_state = CLocationBase.LOCATION_STATE_POINT;

            // temporarily fill in address text for map
            m_strAddress = string.Format("{0}:{1}", m_ptLocation.X, m_ptLocation.Y);
            // Listeners see coordinate text such as "37.791083:-122.39542" until the name lookup
            // fills the address.
            if (m_currentLocationDetected != null)
            {
                m_currentLocationDetected();
            }

            // then backfill with landmark
            m_strAddress = "";
            // Registered before ConvertToName so the name result for this first fix reaches
            // onFirstLocationNameFoundDelegation.
            setDelegate(onFirstLocationNameFoundDelegation);
            ConvertToName(m_ptLocation);
        }

        private void onFirstLocationNameFoundDelegation()
        {
            // A found name counts as success, so the pending no-location timer is cancelled.
            if (m_tNoLocation != null)
            {
                m_tNoLocation.Dispose();
                m_tNoLocation = null;
            }
            if (m_currentLocationNameFound != null)
            {
                m_currentLocationNameFound();
            }
            // Unregistered so later name lookups are not routed through this first-fix handler.
            setDelegate(null);
        }

        private void UseCachedLocation(CDetectedLocation loc)
        {
            // Copies the saved state flags and every address field, then raises the coordinate
            // callback before the name callback.
            m_state = loc.getInternalState();
            m_ptLocation = loc.getPoint();
            m_strAddress = loc.getAddress();
            m_strStreet = loc.getStreet();
            m_strCity = loc.getCity();
            m_strState = loc.getState();
            m_strZip = loc.getZip();
            m_bConfidenceHigh = loc.getConfidence();
            if (m_currentLocationDetected != null)
            {
                m_currentLocationDetected();
            }
            if (m_currentLocationNameFound != null)
            {
                m_currentLocationNameFound();
            }
        }

        /// <summary>
        /// Public entry that applies a given saved location the same way as a cached one.
        /// </summary>
        public void useSavedLocation(CDetectedLocation loc)
        {
            UseCachedLocation(loc);
        }

        public bool isGeoLocationOff()
        {
            return ((m_state & CLocationBase.LOCATION_STATE_OFF) != 0);
        }

        public bool isLocationNoData()
        {
            return ((m_state & CLocationBase.LOCATION_STATE_NODATA) != 0);
        }

        /// <summary>
        /// The callbacks carry no arguments; listeners read the results from this object's state.
        /// </summary>
        public delegate void CurrentLocationDelegate();

        public delegate void CurrentLocationNameDelegate();

        public delegate void NoCurrentLocationDelegate();
    }
}
