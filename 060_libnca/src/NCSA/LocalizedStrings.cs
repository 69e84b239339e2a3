using NCSA.Resources;

namespace NCSA
{
    /// <summary>
    /// Provides access to string resources.
    /// </summary>
    public class LocalizedStrings
    {
        private static AppResources _localizedResources = new AppResources();

        /// <summary>
        /// Instance property over one shared static resource set so XAML bindings can reach it.
        /// </summary>
        public AppResources LocalizedResources { get { return _localizedResources; } }
    }
}
