namespace Drive.Model
{
    public enum AppInitializationState
    {
        Initializing,
        Initialized,
        ErrorDiskFull
    }
}
