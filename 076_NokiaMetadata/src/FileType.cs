namespace Nokia.Metadata
{
    /// <summary>
    /// Represents the file type that is being opened. Master file may contain linked images.
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// Master file, it may contain linked images.
        /// </summary>
        MasterFile,

        /// <summary>
        /// File is a linked image or a vanilla image which does not contain any linked images.
        /// </summary>
        Normal
    }
}
