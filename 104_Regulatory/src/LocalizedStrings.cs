/*
 * Wraps one static AppResources instance, so every LocalizedStrings object returns the same
 * resources.
 */
using Regulatory.Resources;

namespace Regulatory
{
    public class LocalizedStrings
    {
        public LocalizedStrings()
        {
        }

        private static AppResources localizedResources = new AppResources();

        public AppResources LocalizedResources { get { return localizedResources; } }
    }
}
