namespace Drive.Controls.Interfaces
{
    public enum TrackBrowserItemStates
    {
        Normal,
        Selected,
        Collapsed
    }
}
