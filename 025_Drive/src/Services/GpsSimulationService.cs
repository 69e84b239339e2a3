using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Threading;
using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// Plays the GPS logs the app recorded (NMEA files, *.nme, in isolated storage) as the phone's
    /// position, one fix a second divided by SpeedUp, once or IterationCount times or looping.
    /// </summary>
    public class GpsSimulationService : IGpsSimulationService
    {
        private readonly PositioningService positioning;
        private readonly DispatcherTimer timer = new DispatcherTimer();
        private List<GeoCoordinate> fixes = new List<GeoCoordinate>();
        private int index, iteration;

        public GpsSimulationService(PositioningService positioning)
        {
            this.positioning = positioning;
            timer.Tick += (s, e) => Next();
            SpeedUp = 1;
            IterationCount = 1;
        }

        public string[] AvailableLogs { get; private set; }
        public string File { get; set; }
        public int IterationCount { get; set; }
        public bool Loop { get; set; }
        public bool PlayAll { get; set; }
        public int SpeedUp { get; set; }
        public bool Running { get { return timer.IsEnabled; } }

        public void Initialize()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                AvailableLogs = store.GetFileNames("*.nme");
        }

        public void Play()
        {
            Initialize();
            var files = PlayAll ? AvailableLogs : new[] { File };
            fixes = files.Where(f => f != null).SelectMany(Read).ToList();
            index = iteration = 0;
            if (fixes.Count == 0) return;
            timer.Interval = TimeSpan.FromMilliseconds(1000.0 / Math.Max(1, SpeedUp));
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
            positioning.SetSimulatedPosition(null);
        }

        private void Next()
        {
            if (index >= fixes.Count)
            {
                index = 0;
                if (!Loop && ++iteration >= IterationCount)
                {
                    Stop();
                    return;
                }
            }
            positioning.SetSimulatedPosition(fixes[index++]);
        }

        /// <summary>The fixes of the $GPGGA and $GPRMC sentences of a log.</summary>
        private static IEnumerable<GeoCoordinate> Read(string file)
        {
            var list = new List<GeoCoordinate>();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var reader = new StreamReader(store.OpenFile(file, FileMode.Open, FileAccess.Read)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var f = line.Split(',');
                    int at = f[0] == "$GPGGA" ? 2 : f[0] == "$GPRMC" ? 3 : -1;
                    if (at < 0 || f.Length < at + 4) continue;
                    double lat, lon;
                    if (Degrees(f[at], out lat) && Degrees(f[at + 2], out lon))
                        list.Add(new GeoCoordinate(f[at + 1] == "S" ? -lat : lat, f[at + 3] == "W" ? -lon : lon));
                }
            }
            return list;
        }

        private static bool Degrees(string ddmm, out double degrees)
        {
            double value;
            degrees = 0;
            if (!double.TryParse(ddmm, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return false;
            double whole = Math.Floor(value / 100);
            degrees = whole + (value - whole * 100) / 60;
            return true;
        }
    }
}
