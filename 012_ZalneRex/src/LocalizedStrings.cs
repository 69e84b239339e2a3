using ZalneRex.Resources;

namespace ZalneRex
{
    /// <summary>
    /// Provides access to string resources.
    /// </summary>
    public class LocalizedStrings
    {
        /// <summary>
        /// One static instance is shared by every LocalizedStrings object, so bindings read the
        /// same resources.
        /// </summary>
        private static AppResources _localizedResources = new AppResources();

        public AppResources LocalizedResources { get { return _localizedResources; } }
    }
}
