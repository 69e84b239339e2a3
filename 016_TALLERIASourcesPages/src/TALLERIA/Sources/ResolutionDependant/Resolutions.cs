namespace TALLERIA.Sources.ResolutionDependant
{
    /// <summary>The phone's screen resolutions: 480x800, 768x1280 and 720x1280.</summary>
    public enum Resolutions
    {
        WVGA,
        WXGA,
        HD720p
    }
}
