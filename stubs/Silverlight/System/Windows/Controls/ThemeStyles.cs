// Stands in for the phone's lookup of a control's default style (Silverlight): the style keyed by the
// control's DefaultStyleKey type in Themes/Generic.xaml of the assembly that defines that type.
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Markup;
using System.Xml.Linq;

namespace System.Windows.Controls
{
    internal static class ThemeStyles
    {
        private static readonly Dictionary<Assembly, ResourceDictionary> themes = new Dictionary<Assembly, ResourceDictionary>();

        internal static Style Find(Type key)
        {
            ResourceDictionary dictionary;
            lock (themes)
            {
                if (!themes.TryGetValue(key.Assembly, out dictionary))
                {
                    XElement root = XamlResources.LoadXaml(key.Assembly, "Themes/Generic.xaml");
                    dictionary = root == null ? null : XamlLoader.Load(root, null, key.Assembly) as ResourceDictionary;
                    themes[key.Assembly] = dictionary;
                }
            }
            object style;
            return dictionary != null && dictionary.TryGetValue(key, out style) ? style as Style : null;
        }
    }
}
