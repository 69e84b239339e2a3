namespace eMMCCleaner
{
    /// <summary>
    /// Provides access to string resources.
    /// </summary>
    public class LocalizedStrings
    {
        /// <summary>
        /// One static instance is shared by every LocalizedStrings object, so all bindings read the
        /// same resources.
        /// </summary>
        private static eMMCCleaner.L10n.Resx.AppResources localizedResources = new eMMCCleaner.L10n.Resx.AppResources();

        public eMMCCleaner.L10n.Resx.AppResources LocalizedResources { get { return localizedResources; } }
    }
}
