using Windows.ApplicationModel;

namespace VoiceActivationBgTask
{
    using System.Resources;
    using Windows.ApplicationModel.Background;
    using Windows.ApplicationModel.Resources;
    using Windows.ApplicationModel.Store;
    using Windows.Globalization;
    using Windows.System.UserProfile;
    using VoiceActivationRuntime;
    using ServiceUpdaterComponent;

    /// <summary>
    /// Looks up strings in the "VoiceActivationBgTask/Resources" map so every task in this assembly
    /// shares one loader.
    /// </summary>
    public static class StringResources
    {
        private static ResourceLoader resourceLoader;

        /// <summary>
        /// Gets a resource in relation to the public namespace provided.
        /// </summary>
        /// <param name="resourceName">Resource name</param>
        public static string GetString(string resourceName)
        {
            // The loader is created lazily on first use and then reused, so the first call decides
            // which view it is bound to.
            if (resourceLoader == null)
            {
                resourceLoader = ResourceLoader.GetForCurrentView("VoiceActivationBgTask/Resources");
            }

            return resourceLoader.GetString(resourceName);
        }
    }
}
