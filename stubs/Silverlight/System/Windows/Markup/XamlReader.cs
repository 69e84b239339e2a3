// Stands in for the phone's System.Windows.Markup.XamlReader (Silverlight): builds the objects a XAML text describes.
using System;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    public static class XamlReader
    {
        public static object Load(string xaml)
        {
            if (xaml == null) throw new ArgumentNullException("xaml");
            return XamlLoader.Load(XElement.Parse(xaml, LoadOptions.PreserveWhitespace), null, Application.StartAssembly);
        }
    }
}
