/*
 * Exposes a single static AppResources instance, shared by every LocalizedStrings object, through
 * an instance property.
 */
using Telnezo.Resources;

namespace Telnezo
{
    public class LocalizedStrings
    {
        private static AppResources localizedResources = new AppResources();

        public LocalizedStrings()
        {
        }

        public AppResources LocalizedResources
        {
            get { return localizedResources; }
        }
    }
}
