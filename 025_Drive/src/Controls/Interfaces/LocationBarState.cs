namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// What the location bar shows: nothing yet, location off, the GPS fix lost, or the road.
    /// </summary>
    public enum LocationBarState
    {
        Initial,
        Disabled,
        GpsLost,
        HasGps
    }
}
