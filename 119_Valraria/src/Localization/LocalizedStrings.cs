/*
 * Every LocalizedStrings instance hands out the same static AppResources object through
 * Localizedresources.
 */
using Valraria.Resources.Localization;

namespace Valraria.Localization
{
    public class LocalizedStrings
    {
        private static AppResources localizedresources = new AppResources();

        public AppResources Localizedresources
        {
            get { return localizedresources; }
        }
    }
}
