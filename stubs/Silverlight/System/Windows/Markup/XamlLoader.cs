// Stands in for the phone's XAML parser (Silverlight): builds the objects a XAML document describes.
// Element types come from the default namespace (System.Windows.* namespaces of the loaded assemblies) or
// from clr-namespace:NS;assembly=A (resolved by namespace across the loaded assemblies when A is not there);
// attributes are converted from text; content and property elements, attached properties, x:Name (set as
// Name and registered for FindName), x:Key, {StaticResource K} (up the tree, then Application.Resources),
// {Binding ...} (SetBinding) and {x:Null}; other markup is skipped. Event attributes are wired to the
// component's methods of that name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    internal sealed class XamlLoader
    {
        private const string CompatNs = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        private const string BlendNs = "http://schemas.microsoft.com/expression/blend/2008";
        private const BindingFlags InstanceMembers = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        private static readonly string[] DefaultNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Documents",
            "System.Windows.Shapes", "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging",
            "System.Windows.Media.Effects", "System.Windows.Media.Media3D", "System.Windows.Input", "System.Windows.Ink",
            "System.Windows.Data", "System.Windows.Automation", "System.Windows.Navigation",
        };

        // Properties that hold an element's content, looked for in this order.
        private static readonly string[] ContentProperties =
        {
            "Children", "Items", "Content", "Child", "Inlines", "Blocks", "Setters", "GradientStops", "Buttons",
            "KeyFrames", "States", "Storyboard", "Figures", "Segments", "Value",
        };

        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        private static readonly HashSet<Assembly> referencesLoaded = new HashSet<Assembly>();
        private static readonly object NotFound = new object();

        private readonly object component;
        private readonly Assembly localAssembly;
        private readonly List<object> stack = new List<object>();
        private readonly HashSet<string> ignorable = new HashSet<string> { CompatNs, BlendNs };
        private FrameworkElement nameScope;

        private XamlLoader(object component, Assembly localAssembly)
        {
            this.component = component;
            this.localAssembly = localAssembly;
            LoadReferences(localAssembly);
        }

        /// <summary>Builds the document into the component (its root object) or, with no component, into a new object.</summary>
        internal static object Load(XElement root, object component, Assembly localAssembly)
        {
            XamlLoader loader = new XamlLoader(component, localAssembly);
            loader.nameScope = component as FrameworkElement;
            string ignorablePrefixes = (string)root.Attribute(XName.Get("Ignorable", CompatNs));
            if (ignorablePrefixes != null)
            {
                foreach (string prefix in ignorablePrefixes.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    XNamespace ns = root.GetNamespaceOfPrefix(prefix);
                    if (ns != null) loader.ignorable.Add(ns.NamespaceName);
                }
            }
            return loader.Build(root, component);
        }

        private static void LoadReferences(Assembly assembly)
        {
            if (assembly == null) return;
            lock (referencesLoaded)
            {
                if (!referencesLoaded.Add(assembly)) return;
            }
            foreach (AssemblyName name in assembly.GetReferencedAssemblies())
            {
                try { Assembly.Load(name); }
                catch (Exception) { }
            }
        }

        // ---- objects ----

        private object Build(XElement e, object existing)
        {
            Type type = existing != null ? existing.GetType() : ResolveType(e.Name.NamespaceName, e.Name.LocalName);
            if (type == null) return null;
            // A string, number, enum or other plain value (a resource such as <sys:String>) is its text.
            if (existing == null && (type == typeof(string) || type.IsValueType)) return ConvertText(e.Value.Trim(), type, e);
            object obj = existing ?? Activator.CreateInstance(type, true);
            if (nameScope == null) nameScope = obj as FrameworkElement;

            FrameworkTemplate template = obj as FrameworkTemplate;
            Setter setter = obj as Setter;
            IEnumerable<XAttribute> attributes = e.Attributes();
            if (setter != null) attributes = attributes.OrderBy(a => a.Name.LocalName == "Property" ? 0 : 1);
            foreach (XAttribute a in attributes.ToList())
            {
                try { SetAttribute(obj, a, e); }
                catch (Exception) { }
            }

            stack.Add(obj);
            try
            {
                List<XText> texts = new List<XText>();
                bool hasContent = false;
                foreach (XNode node in e.Nodes())
                {
                    XElement child = node as XElement;
                    if (child == null)
                    {
                        XText text = node as XText;
                        if (text != null && !string.IsNullOrWhiteSpace(text.Value)) texts.Add(text);
                        continue;
                    }
                    if (ignorable.Contains(child.Name.NamespaceName)) continue;
                    if (child.Name.LocalName.Contains('.'))
                    {
                        try { SetPropertyElement(obj, child, e); }
                        catch (TargetInvocationException) { }
                        continue;
                    }
                    if (template != null)
                    {
                        SetTemplateContent(template, child);
                        continue;
                    }
                    hasContent = true;
                    object value = Build(child, null);
                    if (value != null) AddContent(obj, value, child);
                }
                if (!hasContent && texts.Count > 0 && template == null)
                {
                    SetContentText(obj, string.Concat(texts.Select(t => t.Value)).Trim(), e);
                }
            }
            finally
            {
                stack.RemoveAt(stack.Count - 1);
            }
            return obj;
        }

        private void SetTemplateContent(FrameworkTemplate template, XElement content)
        {
            List<object> ancestors = new List<object>(stack);
            HashSet<string> skip = ignorable;
            object owner = component;
            Assembly assembly = localAssembly;
            template.Xaml = content.ToString();
            template.ContentFactory = delegate
            {
                XamlLoader loader = new XamlLoader(owner, assembly);
                loader.stack.AddRange(ancestors);
                loader.ignorable.UnionWith(skip);
                return loader.Build(content, null) as DependencyObject;
            };
        }

        private void SetName(object obj, string name)
        {
            PropertyInfo nameProperty = FindProperty(obj.GetType(), "Name");
            if (nameProperty != null && nameProperty.CanWrite && nameProperty.PropertyType == typeof(string)) nameProperty.SetValue(obj, name);
            if (nameScope != null && nameScope != obj) nameScope.RegisterName(name, obj);
        }

        // ---- attributes ----

        private void SetAttribute(object obj, XAttribute a, XElement e)
        {
            if (a.IsNamespaceDeclaration) return;
            string ns = a.Name.NamespaceName;
            string local = a.Name.LocalName;
            if (ns == XamlResources.XamlNamespace)
            {
                if (local == "Name") SetName(obj, a.Value);
                return;
            }
            if (ignorable.Contains(ns)) return;

            Type type = obj.GetType();
            int dot = local.IndexOf('.');
            if (dot > 0)
            {
                Type owner = ResolveType(ns.Length == 0 ? e.Name.NamespaceName : ns, local.Substring(0, dot));
                string property = local.Substring(dot + 1);
                if (owner == null) return;
                if (!owner.IsInstanceOfType(obj))
                {
                    SetAttached(owner, property, obj, a.Value, e);
                    return;
                }
                local = property;
            }
            if (local == "Name" && ns.Length == 0)
            {
                SetName(obj, a.Value);
                return;
            }

            Setter setter = obj as Setter;
            if (setter != null && local == "Property")
            {
                setter.Property = SetterProperty(a.Value, e);
                return;
            }
            if (setter != null && local == "Value")
            {
                object value = Value(a.Value, setter.Property != null ? setter.Property.PropertyType : typeof(object), e, null, null);
                if (value != NotFound) setter.Value = value;
                return;
            }

            EventInfo ev = type.GetEvent(local, BindingFlags.Public | BindingFlags.Instance);
            if (ev != null)
            {
                WireEvent(obj, ev, a.Value);
                return;
            }

            PropertyInfo pi = FindProperty(type, local);
            DependencyProperty dp = FindDependencyProperty(type, local);
            Type propertyType = pi != null ? pi.PropertyType : dp != null ? dp.PropertyType : null;
            if (propertyType == null) return;
            object converted = Value(a.Value, propertyType, e, obj as DependencyObject, dp);
            if (converted != NotFound) Assign(obj, pi, dp, converted, e);
        }

        private void SetAttached(Type owner, string property, object target, string text, XElement e)
        {
            DependencyProperty dp = FindDependencyProperty(owner, property);
            MethodInfo set = owner.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "Set" + property && m.GetParameters().Length == 2 && m.GetParameters()[0].ParameterType.IsInstanceOfType(target));
            Type valueType = set != null ? set.GetParameters()[1].ParameterType : dp != null ? dp.PropertyType : null;
            if (valueType == null) return;
            object value = Value(text, valueType, e, target as DependencyObject, dp);
            if (value == NotFound) return;
            value = Coerce(value, valueType, e);
            if (set != null) set.Invoke(null, new[] { target, value });
            else ((DependencyObject)target).SetValue(dp, value);
        }

        private void WireEvent(object obj, EventInfo ev, string handlerName)
        {
            if (component == null) return;
            for (Type t = component.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(InstanceMembers | BindingFlags.DeclaredOnly).Where(m => m.Name == handlerName))
                {
                    Delegate handler = Delegate.CreateDelegate(ev.EventHandlerType, component, m, false);
                    if (handler != null)
                    {
                        ev.AddEventHandler(obj, handler);
                        return;
                    }
                }
            }
        }

        /// <summary>The value an attribute's text gives: a markup extension's result or the converted text; NotFound to skip.</summary>
        private object Value(string text, Type type, XElement e, DependencyObject target, DependencyProperty dp)
        {
            if (text.StartsWith("{}")) return ConvertText(text.Substring(2), type, e);
            if (!text.StartsWith("{")) return ConvertText(text, type, e);
            string name;
            List<KeyValuePair<string, string>> args = ParseExtension(text, out name);
            switch (name)
            {
                case "StaticResource":
                    return args.Count > 0 ? FindResource(args[0].Value) : NotFound;
                case "x:Null":
                    return null;
                case "Binding":
                    if (target != null && dp != null) BindingOperations.SetBinding(target, dp, MakeBinding(args, e));
                    return NotFound;
                default:
                    return NotFound;
            }
        }

        private Binding MakeBinding(List<KeyValuePair<string, string>> args, XElement e)
        {
            Binding binding = new Binding();
            foreach (KeyValuePair<string, string> arg in args)
            {
                string key = arg.Key ?? "Path";
                if (key == "Path")
                {
                    binding.Path = new PropertyPath(arg.Value);
                    continue;
                }
                if (key == "RelativeSource")
                {
                    string mode;
                    List<KeyValuePair<string, string>> inner = ParseExtension(arg.Value, out mode);
                    if (inner.Count > 0) binding.RelativeSource = new RelativeSource((RelativeSourceMode)Enum.Parse(typeof(RelativeSourceMode), inner[0].Value, true));
                    continue;
                }
                PropertyInfo pi = FindProperty(typeof(Binding), key);
                if (pi == null || !pi.CanWrite) continue;
                object value = Value(arg.Value, pi.PropertyType, e, null, null);
                if (value != NotFound) pi.SetValue(binding, Coerce(value, pi.PropertyType, e));
            }
            return binding;
        }

        /// <summary>"{Name a, K=v, K2={Inner x}}" into its name and (key or null, value) arguments.</summary>
        private static List<KeyValuePair<string, string>> ParseExtension(string text, out string name)
        {
            string body = text.Trim();
            body = body.Substring(1, body.Length - (body.EndsWith("}") ? 2 : 1)).Trim();
            int space = body.IndexOfAny(new[] { ' ', ',' });
            name = space < 0 ? body : body.Substring(0, space);
            string rest = space < 0 ? "" : body.Substring(space + 1);
            List<KeyValuePair<string, string>> args = new List<KeyValuePair<string, string>>();
            int depth = 0, start = 0;
            char quote = '\0';
            for (int i = 0; i <= rest.Length; i++)
            {
                char c = i < rest.Length ? rest[i] : ',';
                if (quote != '\0') { if (c == quote) quote = '\0'; continue; }
                if (c == '\'' || c == '"') quote = c;
                else if (c == '{') depth++;
                else if (c == '}') depth--;
                else if (c == ',' && depth == 0)
                {
                    string part = rest.Substring(start, i - start).Trim();
                    start = i + 1;
                    if (part.Length == 0) continue;
                    int eq = part.IndexOf('=');
                    int brace = part.IndexOf('{');
                    if (eq > 0 && (brace < 0 || eq < brace))
                        args.Add(new KeyValuePair<string, string>(part.Substring(0, eq).Trim(), Unquote(part.Substring(eq + 1).Trim())));
                    else
                        args.Add(new KeyValuePair<string, string>(null, Unquote(part)));
                }
            }
            return args;
        }

        private static string Unquote(string s)
        {
            return s.Length >= 2 && (s[0] == '\'' || s[0] == '"') && s[s.Length - 1] == s[0] ? s.Substring(1, s.Length - 2) : s;
        }

        private object FindResource(string key)
        {
            for (int i = stack.Count - 1; i >= 0; i--)
            {
                object value;
                FrameworkElement fe = stack[i] as FrameworkElement;
                ResourceDictionary dictionary = fe != null ? fe.Resources : stack[i] as ResourceDictionary;
                if (dictionary != null && dictionary.TryGetOwnValue(key, out value)) return value;
            }
            Application app = Application.Current;
            if (app != null && app.Resources != null)
            {
                object value;
                if (app.Resources.TryGetValue(key, out value)) return value;
            }
            return NotFound;
        }

        private void Assign(object obj, PropertyInfo pi, DependencyProperty dp, object value, XElement e)
        {
            Type type = pi != null ? pi.PropertyType : dp.PropertyType;
            value = Coerce(value, type, e);
            if (pi != null && pi.CanWrite) pi.SetValue(obj, value);
            else if (dp != null && obj is DependencyObject) ((DependencyObject)obj).SetValue(dp, value);
        }

        /// <summary>A resource or text that is not yet of the property's type is converted (a string resource for a number...).</summary>
        private object Coerce(object value, Type type, XElement e)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsInstanceOfType(value)) return value;
            if (value is string) return ConvertText((string)value, type, e);
            if (value is Color && type.IsAssignableFrom(typeof(SolidColorBrush))) return new SolidColorBrush((Color)value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying) && !underlying.IsEnum)
                return Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
            return value;
        }

        private DependencyProperty SetterProperty(string text, XElement e)
        {
            Type target = null;
            string name = text;
            int dot = text.IndexOf('.');
            if (dot > 0)
            {
                target = ResolveTypeName(text.Substring(0, dot), e);
                name = text.Substring(dot + 1);
            }
            if (target == null)
            {
                Style style = stack.OfType<Style>().LastOrDefault();
                target = style != null ? style.TargetType : null;
            }
            return target == null ? null : FindDependencyProperty(target, name);
        }

        // ---- property elements and content ----

        private void SetPropertyElement(object obj, XElement pe, XElement e)
        {
            string local = pe.Name.LocalName;
            int dot = local.IndexOf('.');
            string property = local.Substring(dot + 1);
            Type owner = ResolveType(pe.Name.NamespaceName, local.Substring(0, dot));
            List<object> values = new List<object>();
            List<XElement> sources = new List<XElement>();
            foreach (XElement child in pe.Elements())
            {
                if (ignorable.Contains(child.Name.NamespaceName)) continue;
                object value = Build(child, null);
                if (value != null) { values.Add(value); sources.Add(child); }
            }
            string text = pe.HasElements ? null : pe.Value.Trim();

            if (owner != null && !owner.IsInstanceOfType(obj))
            {
                // An attached collection (VisualStateManager.VisualStateGroups, Interaction.Behaviors...) has only a
                // Get method, or a Get that hands out the list: the children are added to that list.
                MethodInfo get = owner.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "Get" + property
                    && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(obj));
                IList attachedList = get != null && typeof(IList).IsAssignableFrom(get.ReturnType) ? get.Invoke(null, new[] { obj }) as IList : null;
                if (attachedList != null && !(values.Count == 1 && get.ReturnType.IsInstanceOfType(values[0]))) foreach (object v in values) attachedList.Add(v);
                else if (values.Count == 1) SetAttachedValue(owner, property, obj, values[0], e);
                return;
            }

            Setter setter = obj as Setter;
            if (setter != null && property == "Value")
            {
                if (values.Count == 1) setter.Value = values[0];
                else if (!string.IsNullOrEmpty(text) && setter.Property != null) setter.Value = ConvertText(text, setter.Property.PropertyType, e);
                return;
            }

            PropertyInfo pi = FindProperty(obj.GetType(), property);
            DependencyProperty dp = FindDependencyProperty(obj.GetType(), property);
            if (pi == null && dp == null) return;
            Type type = pi != null ? pi.PropertyType : dp.PropertyType;
            if (values.Count == 0)
            {
                if (!string.IsNullOrEmpty(text)) Assign(obj, pi, dp, ConvertText(text, type, e), e);
                return;
            }
            if (values.Count == 1 && type.IsInstanceOfType(values[0]) && (pi == null || pi.CanWrite || dp != null))
            {
                Assign(obj, pi, dp, values[0], e);
                return;
            }
            object current = pi != null ? pi.GetValue(obj) : ((DependencyObject)obj).GetValue(dp);
            for (int i = 0; i < values.Count; i++)
            {
                if (current is IDictionary) AddToDictionary((IDictionary)current, values[i], sources[i]);
                else if (current is IList) ((IList)current).Add(values[i]);
            }
        }

        private static void SetAttachedValue(Type owner, string property, object target, object value, XElement e)
        {
            MethodInfo set = owner.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "Set" + property
                && m.GetParameters().Length == 2 && m.GetParameters()[0].ParameterType.IsInstanceOfType(target));
            if (set != null) set.Invoke(null, new[] { target, value });
        }

        private void AddContent(object parent, object child, XElement childElement)
        {
            IDictionary dictionary = parent as IDictionary;
            if (dictionary != null)
            {
                AddToDictionary(dictionary, child, childElement);
                return;
            }
            PropertyInfo pi = ContentProperty(parent.GetType());
            if (pi == null) return;
            object current = pi.GetValue(parent);
            if (current is IList && pi.PropertyType != typeof(object) && !pi.PropertyType.IsInstanceOfType(child)) ((IList)current).Add(child);
            else if (pi.CanWrite) pi.SetValue(parent, child);
        }

        private static void AddToDictionary(IDictionary dictionary, object value, XElement e)
        {
            object key = (string)e.Attribute(XName.Get("Key", XamlResources.XamlNamespace))
                ?? (string)e.Attribute(XName.Get("Name", XamlResources.XamlNamespace));
            if (key == null && value is Style) key = ((Style)value).TargetType;
            if (key != null) dictionary[key] = value;
        }

        private void SetContentText(object obj, string text, XElement e)
        {
            PropertyInfo textProperty = FindProperty(obj.GetType(), "Text");
            if (textProperty != null && textProperty.CanWrite && textProperty.PropertyType == typeof(string))
            {
                textProperty.SetValue(obj, text);
                return;
            }
            PropertyInfo pi = ContentProperty(obj.GetType());
            if (pi == null || !pi.CanWrite) return;
            try { pi.SetValue(obj, ConvertText(text, pi.PropertyType, e)); }
            catch (Exception) { }
        }

        private static PropertyInfo ContentProperty(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (object attribute in t.GetCustomAttributes(false))
                {
                    if (attribute.GetType().Name != "ContentPropertyAttribute") continue;
                    PropertyInfo nameProperty = attribute.GetType().GetProperty("Name");
                    string name = nameProperty != null ? nameProperty.GetValue(attribute) as string : null;
                    PropertyInfo pi = name != null ? FindProperty(type, name) : null;
                    if (pi != null) return pi;
                }
            }
            foreach (string name in ContentProperties)
            {
                PropertyInfo pi = FindProperty(type, name);
                if (pi != null) return pi;
            }
            return null;
        }

        // ---- members and types ----

        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo pi = t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
                if (pi != null) return pi;
            }
            return null;
        }

        internal static DependencyProperty FindDependencyProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (field != null && field.FieldType == typeof(DependencyProperty)) return (DependencyProperty)field.GetValue(null);
            }
            return null;
        }

        private Type ResolveTypeName(string qualified, XElement e)
        {
            int colon = qualified.IndexOf(':');
            XNamespace ns = colon < 0 ? e.GetDefaultNamespace() : e.GetNamespaceOfPrefix(qualified.Substring(0, colon));
            return ResolveType(ns != null ? ns.NamespaceName : "", colon < 0 ? qualified : qualified.Substring(colon + 1));
        }

        private Type ResolveType(string xmlns, string name)
        {
            string cacheKey = xmlns + "|" + name + "|" + (localAssembly != null ? localAssembly.FullName : "");
            lock (typeCache)
            {
                Type cached;
                if (typeCache.TryGetValue(cacheKey, out cached)) return cached;
            }
            Type type = null;
            string clrNamespace = null, assemblyName = null;
            if (xmlns.StartsWith("clr-namespace:"))
            {
                foreach (string part in xmlns.Substring("clr-namespace:".Length).Split(';'))
                {
                    if (part.StartsWith("assembly=")) assemblyName = part.Substring("assembly=".Length).Trim();
                    else if (clrNamespace == null) clrNamespace = part.Trim();
                }
            }
            else if (xmlns.StartsWith("using:"))
            {
                clrNamespace = xmlns.Substring("using:".Length).Trim();
            }

            if (clrNamespace != null)
            {
                Assembly assembly = assemblyName != null ? XamlResources.LoadAssembly(assemblyName) : localAssembly;
                if (assembly != null) type = assembly.GetType(clrNamespace + "." + name, false);
                if (type == null) type = XamlResources.FindType(null, clrNamespace + "." + name);
            }
            else
            {
                foreach (string ns in DefaultNamespaces)
                {
                    type = XamlResources.FindType(null, ns + "." + name);
                    if (type != null) break;
                }
            }
            lock (typeCache) typeCache[cacheKey] = type;
            return type;
        }

        // ---- text to values ----

        internal object ConvertText(string text, Type type, XElement e)
        {
            if (type == null || type == typeof(object) || type == typeof(string)) return text;
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null) type = underlying;
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (type.IsEnum) return Enum.Parse(type, text.Replace(" ", ""), true);
            if (type == typeof(bool)) return bool.Parse(text);
            if (type == typeof(double))
            {
                if (text == "Auto") return double.NaN;
                if (text == "Infinity") return double.PositiveInfinity;
                if (text == "-Infinity") return double.NegativeInfinity;
                return double.Parse(text, NumberStyles.Float, inv);
            }
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(text, type, inv);
            if (type == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (type == typeof(Type)) return ResolveTypeName(text, e);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(text, inv);
            if (type == typeof(Thickness))
            {
                double[] n = Numbers(text);
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(CornerRadius))
            {
                double[] n = Numbers(text);
                return n.Length == 1 ? new CornerRadius(n[0]) : new CornerRadius(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(GridLength))
            {
                if (string.Equals(text, "Auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
                if (text.EndsWith("*")) return new GridLength(text.Length == 1 ? 1.0 : double.Parse(text.TrimEnd('*'), inv), GridUnitType.Star);
                return new GridLength(double.Parse(text, inv));
            }
            if (type == typeof(Duration))
            {
                if (text == "Automatic") return Duration.Automatic;
                if (text == "Forever") return Duration.Forever;
                return new Duration(TimeSpan.Parse(text, inv));
            }
            if (type == typeof(Color)) return ParseColor(text);
            if (type.IsAssignableFrom(typeof(SolidColorBrush))) return new SolidColorBrush(ParseColor(text));
            if (type == typeof(FontFamily)) return new FontFamily(text);
            if (type.IsAssignableFrom(typeof(BitmapImage))) return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            if (type == typeof(DependencyProperty)) return SetterProperty(text, e);

            // FontWeights.Bold, FontStyles.Italic...: a static member of the type's plural holder, or of the type itself.
            foreach (Type holder in new[] { type.Assembly.GetType(type.FullName + "s", false), type })
            {
                if (holder == null) continue;
                PropertyInfo member = holder.GetProperty(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                if (member != null && type.IsAssignableFrom(member.PropertyType)) return member.GetValue(null);
                FieldInfo field = holder.GetField(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                if (field != null && type.IsAssignableFrom(field.FieldType)) return field.GetValue(null);
            }
            // Point, Size, Rect and their kin: a constructor taking as many numbers as the text has.
            if (type.IsValueType && text.Length > 0 && (char.IsDigit(text[0]) || text[0] == '-' || text[0] == '.'))
            {
                double[] n = Numbers(text);
                ConstructorInfo ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == n.Length && c.GetParameters().All(p => p.ParameterType == typeof(double)));
                if (ctor != null) return ctor.Invoke(n.Cast<object>().ToArray());
            }
            MethodInfo parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null) return parse.Invoke(null, new object[] { text });
            TypeConverter converter = TypeDescriptor.GetConverter(type);
            if (converter != null && converter.CanConvertFrom(typeof(string))) return converter.ConvertFromInvariantString(text);
            ConstructorInfo fromString = type.GetConstructor(new[] { typeof(string) });
            if (fromString != null) return fromString.Invoke(new object[] { text });
            throw new NotSupportedException("No conversion of \"" + text + "\" to " + type.Name + ".");
        }

        private static double[] Numbers(string text)
        {
            return text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
        }

        internal static Color ParseColor(string text)
        {
            string s = text.Trim();
            if (s.StartsWith("#"))
            {
                string hex = s.Substring(1);
                if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
                if (hex.Length == 6) hex = "FF" + hex;
                uint argb = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            }
            PropertyInfo named = typeof(Colors).GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (named != null) return (Color)named.GetValue(null);
            throw new FormatException("No colour \"" + text + "\".");
        }
    }
}
