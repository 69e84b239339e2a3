using LorsaRex.Resources;

namespace LorsaRex
{
    /// <summary>
    /// Provides access to string resources.
    /// </summary>
    public class LocalizedStrings
    {
        /// <summary>
        /// Static, so every LocalizedStrings instance used in bindings shares one AppResources
        /// object.
        /// </summary>
        private static AppResources _localizedResources = new AppResources();

        public AppResources LocalizedResources { get { return _localizedResources; } }
    }
}
