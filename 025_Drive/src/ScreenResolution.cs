namespace Drive
{
    /// <summary>
    /// The phone's screen sizes: WVGA 480x800, WXGA 768x1280, 720p, 1080p and QHD.
    /// </summary>
    public enum ScreenResolution
    {
        WVGA,
        WXGA,
        HD720p,
        HD1080p,
        QHD
    }
}
