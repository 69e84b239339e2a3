using System;
using Telnezo.Resources;

namespace Telnezo.DataSources
{
    /// <summary>An enum member's display text: the app's string of the given resource key.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizedDescriptionAttribute : Attribute
    {
        public LocalizedDescriptionAttribute(string resourceKey)
        {
            ResourceKey = resourceKey;
        }

        public string ResourceKey { get; private set; }

        public string Description
        {
            get { return AppResources.ResourceManager.GetString(ResourceKey, AppResources.Culture); }
        }
    }
}
