namespace Drive.Controls.Interfaces
{
    public enum AdvanceDashboardModes
    {
        Reset,
        Distance,
        Time,
        SpeedLimit,
        MapOrientation
    }
}
