namespace nokia.test.applicationtestlib.Enums
{
    /// <summary>
    /// Orientation of the device.
    /// </summary>
    public enum DeviceOrientationEnum{
            /// <summary>
            /// Release stands apart from the four physical orientations.
            /// </summary>
            Portrait,
            PortraitDown,
            LandscapeLeft,
            LandscapeRight,
            Release
        }
}
