namespace Drive.Presenters.Controls.Interfaces
{
    public enum DashboardMeasureTypes
    {
        NorthUp2D,
        TrackUp2D,
        TrackUp3D,
        SpeedLimitEnabled,
        SpeedLimitEnabledNoAudio,
        SpeedLimitDisabled
    }
}
