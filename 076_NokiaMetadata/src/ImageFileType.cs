namespace Nokia.Metadata
{
    /// <summary>
    /// Enum which represents the current image file type.
    /// </summary>
    public enum ImageFileType
    {
        /// <summary>
        /// Separate from ImageType, though with the same members and order.
        /// </summary>
        JPEG,
        PNG,
        UNKNOWN
    }
}
