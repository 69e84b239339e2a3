// Stand-in for the phone's Windows.UI.Xaml.Application (Windows Runtime XAML): LoadComponent builds the XAML that
// an ms-appx:///Asm/Path.xaml URI names (the markup step embeds it as Path in assembly Asm) into the component.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Windows.UI.Xaml.Markup;

namespace Windows.UI.Xaml
{
    public class Application
    {
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            if (component == null) throw new ArgumentNullException("component");
            string path = resourceLocator.AbsolutePath.TrimStart('/');
            int slash = path.IndexOf('/');
            string name = slash < 0 ? null : path.Substring(0, slash);
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
            if (assembly != null) path = path.Substring(slash + 1);
            else assembly = component.GetType().Assembly;
            Stream stream = assembly.GetManifestResourceStream(Uri.UnescapeDataString(path));
            if (stream == null) throw new IOException("No XAML at " + resourceLocator.OriginalString + ".");
            using (stream)
            {
                XamlLoader.Load(XElement.Load(stream), component);
            }
        }
    }
}
