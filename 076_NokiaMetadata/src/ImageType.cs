namespace Nokia.Metadata
{
    /// <summary>
    /// Represents supported image types.
    /// </summary>
    public enum ImageType
    {
        /// <summary>
        /// Order matters if values are persisted or cast as integers.
        /// </summary>
        JPEG,
        PNG,
        UNKNOWN
    }
}
