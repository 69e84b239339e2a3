namespace Nokia.Metadata
{
    /// <summary>
    /// Tells how to generate edit detection info
    /// </summary>
    public enum GenerateEditDetectionMode
    {
        /// <summary>
        /// No info is generated
        /// </summary>
        None,

        /// <summary>
        /// Same as the original file
        /// </summary>
        Original,

        /// <summary>
        /// The file is reframed
        /// </summary>
        Reframed,

        /// <summary>
        /// The file is edited
        /// </summary>
        Edited
    }
}
