using Windows.ApplicationModel;

namespace VoiceActivationBgTask
{
    using System.Resources;
    using Windows.ApplicationModel.Background;
    using Windows.ApplicationModel.Resources.Core;
    using Windows.ApplicationModel.Store;
    using Windows.Globalization;
    using Windows.System.UserProfile;
    using VoiceActivationRuntime;
    using ServiceUpdaterComponent;

    /// <summary>
    /// Looks up strings in the "VoiceActivationBgTask/Resources" map so every task in this assembly
    /// shares one map.
    /// </summary>
    public static class StringResources
    {
        private static ResourceMap resourceMap;

        /// <summary>
        /// Gets a resource in relation to the public namespace provided.
        /// </summary>
        /// <param name="resourceName">Resource name</param>
        public static string GetString(string resourceName)
        {
            // The map is looked up lazily on first use and then reused; it is read in a context of its
            // own, not bound to any view, so it also works in background tasks.
            if (resourceMap == null)
            {
                resourceMap = Windows.ApplicationModel.Resources.Core.ResourceManager.Current.MainResourceMap.GetSubtree("VoiceActivationBgTask/Resources");
            }

            ResourceCandidate value = resourceMap.GetValue(resourceName, new ResourceContext());
            return value == null ? string.Empty : value.ValueAsString;
        }
    }
}
