// Stand-in for the phone's Windows.ApplicationModel.Resources.Core.ResourceMap (Windows Runtime): the app's named
// resources. "Asm/File" is the embedded string table ending in ".File.resources" of the loaded assembly Asm.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using NetResources = System.Resources;

namespace Windows.ApplicationModel.Resources.Core
{
    public sealed class ResourceMap
    {
        private readonly NetResources.ResourceManager _manager;

        internal ResourceMap(NetResources.ResourceManager manager)
        {
            _manager = manager;
        }

        public ResourceMap GetSubtree(string reference)
        {
            return new ResourceMap(FindManager(reference));
        }

        // The context's first language picks the culture; a missing value gives null.
        public ResourceCandidate GetValue(string resource, ResourceContext context)
        {
            if (_manager == null)
            {
                return null;
            }
            CultureInfo culture = context != null && context.Languages != null && context.Languages.Count > 0
                ? new CultureInfo(context.Languages[0])
                : CultureInfo.CurrentUICulture;
            string value = _manager.GetString(resource, culture);
            return value == null ? null : new ResourceCandidate(value);
        }

        internal static NetResources.ResourceManager FindManager(string name)
        {
            string[] parts = (name ?? string.Empty).Split('/');
            string file = parts[parts.Length - 1];
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (parts.Length > 1 && assembly.GetName().Name != parts[0])
                {
                    continue;
                }
                string resource = assembly.IsDynamic ? null : assembly.GetManifestResourceNames()
                    .FirstOrDefault(r => r.EndsWith("." + file + ".resources", StringComparison.Ordinal));
                if (resource != null)
                {
                    return new NetResources.ResourceManager(resource.Substring(0, resource.Length - ".resources".Length), assembly);
                }
            }
            return null;
        }
    }
}
