/*
 * Decides whether it is daylight at the device's current position and raises HasDaylightChanged
 * when that answer changes. Sunrise and sunset are computed from the day of year and the
 * coordinates, in UTC hours, and the current UTC time is compared against them.
 * StartPeriodicDaylightCheck takes an initial reading and then re-checks on a five-minute timer.
 * It also re-checks on position updates that move more than the threshold or cross a tunnel
 * boundary. Each re-check restarts the timer and records the position and tunnel state that later
 * updates are compared with.
 */
namespace Drive.Services {
    using System;
    using System.Device.Location;
    using System.Windows.Threading;
    using Drive.Services.Interfaces;
    using EventArgs = System.EventArgs;

    public class DaylightInfoService : IDaylightInfoService {
        public event EventHandler<EventArgs> HasDaylightChanged;

        /// <summary>
        /// Uses the shared positioning service and a UTC clock; the other constructor lets a caller
        /// supply both.
        /// </summary>
        public DaylightInfoService()
            : this(ApplicationContext.Services.Positioning, () => DateTime.UtcNow) {}

        public DaylightInfoService(IPositioningService positioning, Func<DateTime> currentTime) {
            this.positioning = positioning;
            this.currentTime = currentTime;
        }

        /// <summary>
        /// Null while the position is unknown; false inside a tunnel even if the sun is up.
        /// </summary>
        public bool? UsingDaylight { get; private set; }

        public void StartPeriodicDaylightCheck() {
            positioning.PositionChanged += OnPositionChanged;
            // Takes the first reading directly without raising HasDaylightChanged.
            UsingDaylight = HasDaylight();

            // The timer is reused across Start and Stop, and Stop detaches the Tick handler so a
            // later Start can attach it again.
            if (reevaluationTimer == null) {
                this.reevaluationTimer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(REEVALUATION_INTERVAL_MINUTES) };
            }

            reevaluationTimer.Tick += OnReevaluationTimerTicked;
            reevaluationTimer.Start();
        }

        public void StopPeriodicDaylightCheck() {
            if (reevaluationTimer != null) {
                reevaluationTimer.Stop();
                reevaluationTimer.Tick -= OnReevaluationTimerTicked;
            }
            
            positioning.PositionChanged -= OnPositionChanged;
            // Clearing the last position makes the first position after a restart trigger an
            // immediate re-check.
            lastCheckPosition = null;
        }

        private const int REEVALUATION_INTERVAL_MINUTES = 5;
        public const double POSITION_CHANGED_DELTA_THRESHOLD_DEGREES = 0.5;
        private const double TO_RADIANS = Math.PI / 180;
        private const double TO_DEGREES = 180 / Math.PI;

        private const int SUNRISE = 0;
        private const int SUNSET = 1;

        private const double HORIZONTAL_HEIGHT = -0.0393; // Approximate height of the horizon.

        private readonly Func<DateTime> currentTime;

        /// <summary>
        /// Returns UTC sunrise and sunset hours. Longitude divided by 15 converts degrees to hours,
        /// and the result is centred on solar noon. For longitude 150, solar noon falls near 12 -
        /// 10 = 2 UTC, so a half-day of 6 hours gives bounds near -4 and 8.
        /// </summary>
        private static double[] GetSunlightBounds(int nday, GeoCoordinate currentPosition) {
            double dtor = GetLocalSunTimeDiff(nday);
            double solardec = GetDeclination(nday);
            double avsun = GetAngularVelocity(solardec, currentPosition);

            double local = 12.0 - (currentPosition.Longitude / 15.0 + dtor);
            double sunrise = local - avsun;
            double sunset = local + avsun;

            return new[] { sunrise, sunset };
        }

        private static double GetLocalSunTimeDiff(int nday) {
            return -0.171 * Math.Sin(0.0337 * nday + 0.465) - 0.1299 * Math.Sin(0.01787 * nday - 0.168);
        }

        private static double GetDeclination(int nday) {
            return 0.4095 * Math.Sin(0.016906 * (nday - 80.086));
        }

        /// <summary>
        /// Returns half the daylight length in hours: 12 * acos(x) / π. For example, x = 0 gives 12
        /// * (π/2) / π = 6. When x is outside [-1, 1], Math.Acos gives NaN, every comparison in
        /// HasDaylight is then false, and the result is no daylight.
        /// </summary>
        private static double GetAngularVelocity(double declination, GeoCoordinate currentPosition) {
            return 12 * Math.Acos((HORIZONTAL_HEIGHT - Math.Sin(currentPosition.Latitude * TO_RADIANS) *
                        Math.Sin(declination)) / (Math.Cos(currentPosition.Latitude * TO_RADIANS) *
                        Math.Cos(declination))) / Math.PI;
        }

        /// <summary>
        /// Expects a UTC time, because the hour of day is compared with UTC bounds.
        /// </summary>
        public static bool HasDaylight(DateTime utcDateTime, GeoCoordinate currentPosition) {
            DateTime previousDay;
            int dateChangeShift = 0;

            double[] todayLightBounds = GetSunlightBounds(utcDateTime.DayOfYear, currentPosition);

            // Check if we are on local next day compared to GMT
            if (currentPosition.Longitude < 0) {
                previousDay = utcDateTime.AddDays(-1);
                dateChangeShift = -24;
            } else {
                previousDay = utcDateTime.AddDays(1);
                dateChangeShift = 24;
            }

            double[] adjacentDayBounds = GetSunlightBounds(previousDay.DayOfYear, currentPosition);
            adjacentDayBounds[0] += dateChangeShift;
            adjacentDayBounds[1] += dateChangeShift;

            double currentTime = utcDateTime.Hour + utcDateTime.Minute / 60.0 + utcDateTime.Second / 3600.0;    // unit: hour

            return (currentTime >= adjacentDayBounds[SUNRISE] && currentTime <= adjacentDayBounds[SUNSET]) ||
                   (currentTime >= todayLightBounds[SUNRISE] && currentTime <= todayLightBounds[SUNSET]);
        }

        private bool? HasDaylight() {
            GeoCoordinate position = positioning.Position;
            // Yields null without a position; otherwise daylight is true only outside a tunnel.
            return position != null ? HasDaylight(currentTime(), position) && !IsWithinTunnel() : (bool?)null;
        }

        private void ReevaluateDaylightState() {
            // Restarting the timer pushes the next tick a full interval past this check, so a
            // position-driven check also postpones the timed one.
            reevaluationTimer.Stop();
            reevaluationTimer.Start();

            bool? previousUsingDaylight = UsingDaylight;
            // The nullable comparison also counts a change from null to a value as a change, so
            // the first known position raises the event.
            if (previousUsingDaylight != HasDaylight()) {
                UsingDaylight = HasDaylight();

                if (HasDaylightChanged != null) {
                    HasDaylightChanged(this, new EventArgs());
                }
            }

            // Recorded for OnPositionChanged, which compares new positions and tunnel state
            // against these values.
            lastPositionWithinTunnel = IsWithinTunnel();
            lastCheckPosition = positioning.Position;
        }

        private void OnReevaluationTimerTicked(object sender, EventArgs e) {
            ReevaluateDaylightState();
        }

        /// <summary>
        /// Null positions are ignored. The first position after start re-checks at once. Later ones
        /// re-check only on a latitude or longitude move over 0.5 degrees (for example 10.0 to
        /// 10.6) or a change of tunnel state.
        /// </summary>
        private void OnPositionChanged(object sender, FrameworkExtensions.EventArgs<GeoCoordinate> e) {
            GeoCoordinate position = e.Value;

            if (position != null) {
                if (lastCheckPosition == null) {
                    lastCheckPosition = position;
                    ReevaluateDaylightState();
                    return;
                }
                
                double longOffset = Math.Abs(position.Longitude - lastCheckPosition.Longitude);
                double latOffset = Math.Abs(position.Latitude - lastCheckPosition.Latitude);

                if (longOffset > POSITION_CHANGED_DELTA_THRESHOLD_DEGREES ||
                    latOffset > POSITION_CHANGED_DELTA_THRESHOLD_DEGREES ||
                    lastPositionWithinTunnel != IsWithinTunnel()) {

                    ReevaluateDaylightState();
                }
            }
        }

        private bool IsWithinTunnel() {
            return positioning.PositionWithinTunnel;
        }

        private DispatcherTimer reevaluationTimer;
        private GeoCoordinate lastCheckPosition;
        private bool lastPositionWithinTunnel;
        private readonly IPositioningService positioning;
    }
}
