// Stand-in for the phone's Windows.ApplicationModel.Resources.ResourceLoader (Windows Runtime): strings of the app's
// .resw/.resx resources. A map name "Asm/File" names the embedded resource "Asm.File.resources" or "*.File.resources"
// of a loaded assembly; the current UI culture picks the satellite, as ResourceManager does.
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Windows.ApplicationModel.Resources
{
    public sealed class ResourceLoader
    {
        private readonly ResourceManager _manager;

        private ResourceLoader(ResourceManager manager)
        {
            _manager = manager;
        }

        public static ResourceLoader GetForCurrentView(string name)
        {
            return new ResourceLoader(Core.ResourceMap.FindManager(name));
        }

        // A missing resource gives an empty string, as on the phone.
        public string GetString(string resource)
        {
            string value = _manager == null ? null : _manager.GetString(resource, CultureInfo.CurrentUICulture);
            return value ?? string.Empty;
        }
    }
}
