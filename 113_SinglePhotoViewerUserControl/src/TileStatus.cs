namespace SinglePhotoViewerUserControl
{
    /// <summary>
    /// The load state of the shown image's tiles, as the viewer control reports it.
    /// </summary>
    public enum TileStatus
    {
        NotLoaded,
        Loading,
        LoadingPreview,
        Idle,
        Corrupt
    }
}
