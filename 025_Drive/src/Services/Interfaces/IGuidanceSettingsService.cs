/*
 * Contract for guidance preferences: dashboard measures, navigation voice, speed warner options,
 * voice update flags and north-up tracking. A GuidanceSettingsChanged event lets consumers react
 * to changes.
 */
using System;
using Drive.Presenters.Controls.Interfaces;

namespace Drive.Services.Interfaces
{
    public interface IGuidanceSettingsService
    {
        event EventHandler GuidanceSettingsChanged;

        DashboardMeasureTypes DistanceDashboardMeasure { get; set; }
        DashboardMeasureTypes TimeDashboardMeasure { get; set; }
        int NavigationVoice { get; set; }
        bool SpeedWarnerAudioEnabled { get; set; }
        bool SpeedWarnerEnabled { get; set; }
        double SpeedWarnerHighSpeedOffset { get; set; }
        double SpeedWarnerLowSpeedOffset { get; set; }
        bool NeedsWorkaroundVoiceUpdate { get; set; }
        bool WorkaroundVoiceUpdateInProgress { get; set; }
        bool NorthUpTracking { get; set; }

        /// <summary>
        /// Takes the current speed and returns an offset as a double. The separate low- and
        /// high-speed offset properties hold distinct values, so the margin can differ by speed.
        /// </summary>
        double GetSpeedWarnerOffsetForSpeed(double currentSpeed);
    }
}
