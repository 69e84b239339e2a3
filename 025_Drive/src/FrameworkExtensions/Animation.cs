namespace Drive.FrameworkExtensions
{
    /// <summary>
    /// Whether a panel moves to its state with an animation.
    /// </summary>
    public enum Animation
    {
        None,
        Slide
    }
}
