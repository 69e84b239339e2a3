namespace Nokia.Beamer.Components.Camera {
    /// <summary>
    /// Enumerates different capture device states.
    /// </summary>
    public enum NokiaCaptureDeviceState {
        /// <summary>
        /// Camera not yet initialized.
        /// </summary>
        Uninitialized,

        /// <summary>
        /// Camera is initializing.
        /// </summary>
        Initializing,

        /// <summary>
        /// Camera is initialized.
        /// </summary>
        Initialized,

        /// <summary>
        /// Camera is in standby mode.
        /// </summary>
        Standby,

        /// <summary>
        /// Camera is capturing a photo.
        /// </summary>
        Capturing,

        /// <summary>
        /// All the other camera operations are in busy state.
        /// </summary>
        Busy
    }
}
