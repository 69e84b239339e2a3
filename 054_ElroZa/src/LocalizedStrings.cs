/*
 * Exposes one static AppResources instance through an instance property, so every LocalizedStrings
 * object returns the same shared resources.
 */
using ElroZa.Resources;

namespace ElroZa
{
    public class LocalizedStrings
    {
        private static AppResources _localizedResources = new AppResources();

        public AppResources LocalizedResources { get { return _localizedResources; } }
    }
}
