namespace Drive.Controls.Interfaces
{
    public enum MyRouteDashboardItemState
    {
        Normal,
        NewTrack,
        TrafficAlert,
        Alert,
        Blocked
    }
}
