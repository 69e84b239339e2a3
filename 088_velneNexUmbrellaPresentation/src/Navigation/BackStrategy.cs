namespace velneNex.Umbrella.Presentation.Navigation
{
    /// <summary>
    /// Stored as a byte; values must stay within 0 to 255.
    /// </summary>
    public enum BackStrategy : byte
    {
        Standard,

        NoParameters,

        NoBack
    }
}
