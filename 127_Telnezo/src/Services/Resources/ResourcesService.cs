using System;
using System.IO;
using System.Windows;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Resources;

namespace Telnezo.Services.Resources
{
    /// <summary>The app's strings and keys (AppResources), its packaged files and its version.</summary>
    public class ResourcesService : IResourcesService
    {
        public string GetResourceKeyContent(string key)
        {
            return AppResources.ResourceManager.GetString(key, AppResources.Culture);
        }

        public Stream GetAppResourceStream(Uri uri)
        {
            var info = Application.GetResourceStream(uri);
            return info != null ? info.Stream : null;
        }

        public Version GetAppVersion()
        {
            return typeof(App).Assembly.GetName().Version;
        }
    }
}
