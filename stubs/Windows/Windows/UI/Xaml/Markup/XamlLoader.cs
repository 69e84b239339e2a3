// Stands in for the phone's XAML parser (Windows Runtime XAML): builds the objects a XAML document describes into
// its component. Element types come from the Windows.UI.Xaml namespaces or from using:NS; attributes are converted
// from text (numbers, bool, enums, Thickness, GridLength, colours as brushes); content goes to Children, Content or
// a Storyboard's Children; property elements set the property or fill its collection (Resources are only named);
// x:Name sets Name and is registered for FindName; event attributes are wired to the component's methods of that
// name. Attached properties and other markup are skipped.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace Windows.UI.Xaml.Markup
{
    internal sealed class XamlLoader
    {
        private const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const BindingFlags InstanceMembers = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        private static readonly string[] DefaultNamespaces =
        {
            "Windows.UI.Xaml", "Windows.UI.Xaml.Controls", "Windows.UI.Xaml.Controls.Primitives", "Windows.UI.Xaml.Media",
            "Windows.UI.Xaml.Media.Animation", "Windows.UI.Xaml.Media.Imaging",
        };

        private readonly object component;
        private readonly FrameworkElement nameScope;

        private XamlLoader(object component)
        {
            this.component = component;
            nameScope = component as FrameworkElement;
        }

        internal static void Load(XElement root, object component)
        {
            new XamlLoader(component).Build(root, component);
        }

        private object Build(XElement e, object existing)
        {
            object obj = existing;
            if (obj == null)
            {
                Type type = ResolveType(e.Name);
                if (type == null) return null;
                obj = Activator.CreateInstance(type);
            }
            foreach (XAttribute a in e.Attributes())
            {
                SetAttribute(obj, a);
            }
            foreach (XElement child in e.Elements())
            {
                int dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    object value = Build(child, null);
                    if (value != null) AddContent(obj, value);
                    continue;
                }
                PropertyInfo property = obj.GetType().GetProperty(child.Name.LocalName.Substring(dot + 1));
                foreach (XElement item in child.Elements())
                {
                    object value = Build(item, null);
                    if (value == null || property == null) continue;
                    IList list = property.GetValue(obj) as IList;
                    if (list != null) list.Add(value);
                    else if (property.CanWrite) property.SetValue(obj, value);
                }
            }
            return obj;
        }

        private static Type ResolveType(XName name)
        {
            string ns = name.NamespaceName;
            string[] namespaces = ns.StartsWith("using:") ? new[] { ns.Substring("using:".Length) } : DefaultNamespaces;
            foreach (string candidate in namespaces)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType(candidate + "." + name.LocalName);
                    if (type != null) return type;
                }
            }
            return null;
        }

        private static void AddContent(object obj, object value)
        {
            Panel panel = obj as Panel;
            Storyboard storyboard = obj as Storyboard;
            if (panel != null) panel.Children.Add((UIElement)value);
            else if (storyboard != null) storyboard.Children.Add((Timeline)value);
            else if (obj is UserControl) ((UserControl)obj).Content = (UIElement)value;
            else if (obj is ContentControl) ((ContentControl)obj).Content = value;
        }

        private void SetAttribute(object obj, XAttribute a)
        {
            if (a.IsNamespaceDeclaration || a.Name.LocalName.Contains('.')) return;
            if (a.Name.NamespaceName == XamlNs)
            {
                if (a.Name.LocalName != "Name") return;
                FrameworkElement element = obj as FrameworkElement;
                if (element != null) element.Name = a.Value;
                if (nameScope != null) nameScope.RegisterName(a.Value, obj);
                return;
            }
            EventInfo handlerEvent = obj.GetType().GetEvent(a.Name.LocalName);
            if (handlerEvent != null)
            {
                MethodInfo method = component.GetType().GetMethod(a.Value, InstanceMembers);
                handlerEvent.AddEventHandler(obj, Delegate.CreateDelegate(handlerEvent.EventHandlerType, component, method));
                return;
            }
            PropertyInfo property = obj.GetType().GetProperty(a.Name.LocalName);
            if (property == null || !property.CanWrite) return;
            property.SetValue(obj, Convert(a.Value, property.PropertyType));
        }

        private static object Convert(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(Thickness))
            {
                double[] parts = text.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                return parts.Length == 1 ? new Thickness(parts[0]) : new Thickness(parts[0], parts[1], parts[2], parts[3]);
            }
            if (type == typeof(GridLength))
            {
                if (text == "Auto") return new GridLength(0, GridUnitType.Auto);
                if (text.EndsWith("*")) return new GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                return new GridLength(double.Parse(text, CultureInfo.InvariantCulture));
            }
            if (type == typeof(Brush)) return new SolidColorBrush(ParseColor(text));
            return global::System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        // #AARRGGBB, #RRGGBB or a colour of Windows.UI.Colors by name.
        private static Color ParseColor(string text)
        {
            if (!text.StartsWith("#")) return (Color)typeof(Colors).GetProperty(text).GetValue(null);
            uint argb = uint.Parse(text.Substring(1), NumberStyles.HexNumber);
            if (text.Length == 7) argb |= 0xFF000000;
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }
    }
}
