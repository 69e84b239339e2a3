using System;
using Drive.Presenters.Controls.Interfaces;
using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// The guidance settings: the dashboard's measures, the voice, the speed warner and the map's
    /// heading, in the settings storage.
    /// </summary>
    public class GuidanceSettingsService : IGuidanceSettingsService
    {
        /// <summary>The warner's margins over the speed limit, in metres per second (10 km/h under 80 km/h, else 15 km/h).</summary>
        private const double LowSpeedOffset = 10 / 3.6, HighSpeedOffset = 15 / 3.6, HighSpeedFrom = 80 / 3.6;
        private readonly ISettingsStorageService storage;

        public event EventHandler GuidanceSettingsChanged;

        public GuidanceSettingsService(ISettingsStorageService storage)
        {
            this.storage = storage;
        }

        public DashboardMeasureTypes DistanceDashboardMeasure { get { return (DashboardMeasureTypes)Get("distanceMeasure", (int)DashboardMeasureTypes.NorthUp2D); } set { Set("distanceMeasure", (int)value); } }
        public DashboardMeasureTypes TimeDashboardMeasure { get { return (DashboardMeasureTypes)Get("timeMeasure", (int)DashboardMeasureTypes.NorthUp2D); } set { Set("timeMeasure", (int)value); } }
        public int NavigationVoice { get { return Get("navigationVoice", -1); } set { Set("navigationVoice", value); } }
        public bool SpeedWarnerAudioEnabled { get { return Get("speedWarnerAudio", true); } set { Set("speedWarnerAudio", value); } }
        public bool SpeedWarnerEnabled { get { return Get("speedWarner", false); } set { Set("speedWarner", value); } }
        public double SpeedWarnerHighSpeedOffset { get { return Get("speedWarnerHigh", HighSpeedOffset); } set { Set("speedWarnerHigh", value); } }
        public double SpeedWarnerLowSpeedOffset { get { return Get("speedWarnerLow", LowSpeedOffset); } set { Set("speedWarnerLow", value); } }
        public bool NeedsWorkaroundVoiceUpdate { get { return Get("needsVoiceUpdate", false); } set { Set("needsVoiceUpdate", value); } }
        public bool WorkaroundVoiceUpdateInProgress { get { return Get("voiceUpdateInProgress", false); } set { Set("voiceUpdateInProgress", value); } }
        public bool NorthUpTracking { get { return Get("northUp", false); } set { Set("northUp", value); } }

        /// <summary>The margin for a speed: the high-speed one from 80 km/h on.</summary>
        public double GetSpeedWarnerOffsetForSpeed(double currentSpeed)
        {
            return currentSpeed >= HighSpeedFrom ? SpeedWarnerHighSpeedOffset : SpeedWarnerLowSpeedOffset;
        }

        private T Get<T>(string key, T defaultValue)
        {
            return storage.GetValueOrDefault(key, defaultValue);
        }

        private void Set(string key, object value)
        {
            if (storage.AddOrUpdateValue(key, value) && GuidanceSettingsChanged != null)
                GuidanceSettingsChanged(this, EventArgs.Empty);
        }
    }
}
