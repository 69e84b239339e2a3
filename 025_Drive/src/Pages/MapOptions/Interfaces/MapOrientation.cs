namespace Drive.Pages.MapOptions.Interfaces
{
    public enum MapOrientation
    {
        NorthUp2D,
        TrackUp2D,
        TrackUp3D
    }
}
