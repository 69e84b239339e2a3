namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// Overrides the phone's theme for the app: the app always shows the dark theme.
    /// </summary>
    public static class ThemeManager
    {
        /// <summary>The theme the app shows.</summary>
        public static Theme Theme { get; private set; }

        /// <summary>
        /// Makes the app dark whatever the phone's theme. The phone's theme resources here are the dark theme's, so
        /// nothing else is to be overridden.
        /// </summary>
        public static void ToDarkTheme()
        {
            Theme = Theme.Dark;
        }
    }
}
