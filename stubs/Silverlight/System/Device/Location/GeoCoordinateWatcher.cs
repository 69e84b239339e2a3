// Stands in for the phone's System.Device.Location.GeoCoordinateWatcher (System.Device.dll). There is no location
// device: the host sets the phone's position (DevicePosition); without one a started watcher has no data. PHONE_LOCATION=off
// is a phone with location turned off: permission denied, and a started watcher ends Disabled. Status and
// position changes are raised on the host loop, as the phone raises them on the thread that made the watcher.
using System;
using System.Windows.Threading;

namespace System.Device.Location
{
    public class GeoCoordinateWatcher : IDisposable
    {
        private GeoPositionStatus status = GeoPositionStatus.Disabled;
        private GeoPosition<GeoCoordinate> position = new GeoPosition<GeoCoordinate>(DateTimeOffset.MinValue, GeoCoordinate.Unknown);
        private bool started;

        public GeoCoordinateWatcher() : this(GeoPositionAccuracy.Default) { }

        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy) { DesiredAccuracy = desiredAccuracy; }

        /// <summary>The phone's position as the host sets it (at start, PHONE_LOCATION "lat,lon" when set); null when the phone has no fix.</summary>
        public static GeoCoordinate DevicePosition { get; set; } = FromSetting(Environment.GetEnvironmentVariable("PHONE_LOCATION"));

        private static GeoCoordinate FromSetting(string text)
        {
            string[] parts = (text ?? "").Split(',');
            double latitude, longitude;
            return parts.Length == 2 && double.TryParse(parts[0], Globalization.NumberStyles.Float, Globalization.CultureInfo.InvariantCulture, out latitude)
                && double.TryParse(parts[1], Globalization.NumberStyles.Float, Globalization.CultureInfo.InvariantCulture, out longitude)
                ? new GeoCoordinate(latitude, longitude) : null;
        }

        public GeoPositionAccuracy DesiredAccuracy { get; private set; }
        public double MovementThreshold { get; set; }
        public GeoPositionPermission Permission { get { return Environment.GetEnvironmentVariable("PHONE_LOCATION") == "off" ? GeoPositionPermission.Denied : GeoPositionPermission.Granted; } }
        public GeoPositionStatus Status { get { return status; } }
        public GeoPosition<GeoCoordinate> Position { get { return position; } }

        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;

        public void Start() { Start(false); }

        public void Start(bool suppressPermissionPrompt)
        {
            if (started) return;
            started = true;
            Dispatcher.Main.BeginInvoke(new Action(() =>
            {
                if (!started) return;
                SetStatus(GeoPositionStatus.Initializing);
                Fix();
            }));
        }

        public bool TryStart(bool suppressPermissionPrompt, TimeSpan timeout)
        {
            started = true;
            SetStatus(GeoPositionStatus.Initializing);
            Fix();
            return status == GeoPositionStatus.Ready;
        }

        public void Stop()
        {
            if (!started) return;
            started = false;
            SetStatus(GeoPositionStatus.Disabled);
        }

        public void Dispose() { Stop(); }

        private void Fix()
        {
            if (Permission == GeoPositionPermission.Denied)
            {
                SetStatus(GeoPositionStatus.Disabled);
                return;
            }
            GeoCoordinate fix = DevicePosition;
            if (fix == null || fix.IsUnknown)
            {
                SetStatus(GeoPositionStatus.NoData);
                return;
            }
            position = new GeoPosition<GeoCoordinate>(DateTimeOffset.Now, fix);
            SetStatus(GeoPositionStatus.Ready);
            EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> handler = PositionChanged;
            if (handler != null) handler(this, new GeoPositionChangedEventArgs<GeoCoordinate>(position));
        }

        private void SetStatus(GeoPositionStatus value)
        {
            if (status == value) return;
            status = value;
            EventHandler<GeoPositionStatusChangedEventArgs> handler = StatusChanged;
            if (handler != null) handler(this, new GeoPositionStatusChangedEventArgs(value));
        }
    }
}
