/*
 * Gives every instance the same static AppResources object through its LocalizedResources
 * property.
 */
using System.Resources;
using GallaTo.Resources;

namespace GallaTo
{
    public class LocalizedStrings
    {
        private static AppResources _localizedResources = new AppResources();

        public AppResources LocalizedResources { get { return _localizedResources; } }
    }
}
