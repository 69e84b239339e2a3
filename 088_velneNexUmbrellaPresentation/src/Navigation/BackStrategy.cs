namespace velneNex.Umbrella.Presentation.Navigation
{
    /// <summary>
    /// Stored as a byte; values must stay within 0 to 255.
    /// </summary>
    public enum BackStrategy : byte
    {
        Standard,

        NoParameters,

        NoBack,

        // The strategies under the names that the navigation controller reads: how a target is
        // matched in the history (page only, page and parameters, or never).
        Page = NoParameters,

        PageAndState = Standard,

        Full = NoBack
    }
}
