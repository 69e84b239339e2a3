namespace Drive.FrameworkExtensions
{
    /// <summary>
    /// How a dialog lays out its buttons.
    /// </summary>
    public enum ButtonLayout
    {
        Horizontal,
        Vertical
    }
}
